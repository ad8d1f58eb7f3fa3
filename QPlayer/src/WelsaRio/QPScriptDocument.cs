using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace WelsaRio
{
    /// <summary>
    /// A batch script (scripts\*.xml) or "open with" entry (openwith\*.xml): the programs it runs for the current
    /// file or folder. {file} and {directory} in their arguments stand for them:
    /// &lt;Script&gt;&lt;Run Program="vlc" Arguments="&amp;quot;{file}&amp;quot;" /&gt;&lt;/Script&gt;
    /// </summary>
    public class QPScriptDocument
    {
        public delegate void ScriptErrorHandler(Exception ex);
        public event ScriptErrorHandler ScriptError;

        /// <summary>
        /// Runs each Run element in document order and does not wait for any of them to finish.
        /// </summary>
        public void LoadAndRunFiles(string scriptXmlPath, string currentDirectory, string currentFile)
        {
            try
            {
                foreach (XElement run in XElement.Load(scriptXmlPath).Elements("Run"))
                {
                    // A missing Arguments attribute runs the program with no arguments.
                    string arguments = ((string)run.Attribute("Arguments") ?? string.Empty).Replace("{directory}", currentDirectory).Replace("{file}", currentFile);
                    Process.Start(new ProcessStartInfo((string)run.Attribute("Program"), arguments) { UseShellExecute = false });
                }
            }
            catch (Exception ex)
            {
                // The first failure stops the remaining Run entries. The error is lost when nobody
                // listens.
                if (ScriptError != null)
                    ScriptError(ex);
            }
        }
    }
}
