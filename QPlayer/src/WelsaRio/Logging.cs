/*
 * Appends a message line to debug.txt in the startup folder, but only when the machine name
 * matches one of two fixed names. On other machines, and on any I/O error, the call does nothing.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace WelsaRio
{
  public class Logging
  {
    public static void Log(string msg)
    {
      // FOR DEBUGGING PURPOSE
      try
      { 
        // if the computer is mine then create logging data
        if (Environment.MachineName.Equals("TITAN", StringComparison.InvariantCultureIgnoreCase) ||
            Environment.MachineName.Equals("ALBACORE", StringComparison.InvariantCultureIgnoreCase))
        {
          var sw = new StreamWriter(Application.StartupPath + "/debug.txt", true, Encoding.UTF8);
          sw.WriteLine(msg);
          sw.Flush();
          sw.Close();
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
