/*
 * Rebuilds text messages that another process sends one character per window message. A message
 * counts only when both its id and the low word of LParam equal the app message constant, and its
 * character is the low word of WParam. Characters before the first ':' form the type name and the
 * rest form the payload; a zero character raises AppMessage with the parsed type and the payload.
 * A message that is not finished within ten seconds of its first character is discarded when the
 * next character arrives.
 */
using System;
using System.Windows.Forms;

namespace WelsaRio
{
  /// <summary>
  /// Message Filter class for WM_APP messages.
  /// </summary>
  public class AppMessageFilter : IMessageFilter
  {
    #region Private statics and const

    /// <summary>
    /// Used both as the message id and as a marker in the LParam low word, so messages with this id
    /// but a different LParam are ignored.
    /// </summary>
    private const int WM_QPLAYER_APP_MESSAGE = 0x666; // app message

    #endregion Private statics and const

    #region Appmessage type

    public enum AppMessageType
    {
      PlayFile,
      Stop,
      PauseOn,
      PauseOff,
      MuteOn,
      MuteOff,
      Volume,
      Position,
      RefreshList,
      Unknown
    }

    #endregion Public statics

    #region Constructor

    /// <summary>
    /// Ctor
    /// </summary>
    public AppMessageFilter()
    {
    }

    #endregion Constructor

    #region Public delegates

    /// <summary>
    /// Window handler
    /// </summary>
    /// <param name="message">message data</param>
    public delegate void AppMessageHandler(AppMessageType appMessageType, string message);

    #endregion Public delegates

    #region Events

    /// <summary>
    /// Raise this event when new window message arrived
    /// </summary>
    public event AppMessageHandler AppMessage;

    #endregion Events

    #region Private members

    private string typeBuffer = string.Empty;
    private string messageBuffer = string.Empty;
    /// <summary>
    /// Starts a day in the past so the first character always triggers a reset, and that reset
    /// stamps the start time of the new message.
    /// </summary>
    private DateTime bufferCreated = DateTime.Now.AddDays(-1);
    /// <summary>
    /// False while the type name is being read; the first ':' sets it, so any later colons go into
    /// the payload.
    /// </summary>
    private bool typeCreated;

    #endregion Private members

    #region IMessageFilter member

    /// <summary>
    /// Called by the WinForms framework for every message that gets dispatched.
    /// We wish to intercept WM_USER messages that we can use for starting/showing
    /// the right instance.
    /// </summary>
    /// <param name="m">Windows message</param>
    /// <returns>always false</returns>
    public bool PreFilterMessage(ref Message m)
    {
      // With no subscriber, characters are not buffered at all.
      if (m.Msg == WM_QPLAYER_APP_MESSAGE && AppMessage != null)
      {
        var lowWord = Win32.LOWORD(m.LParam.ToInt32());
        if (lowWord == WM_QPLAYER_APP_MESSAGE)
        {
          // check buffer age
          if (bufferCreated.AddSeconds(10) < DateTime.Now)
          {
            typeBuffer = string.Empty;
            messageBuffer = string.Empty;
            typeCreated = false;
            bufferCreated = DateTime.Now;
          }
          var lword = Win32.LOWORD(m.WParam.ToInt32());
          // Only codes 1 to 254 are appended: 255 and above are dropped, and 0 ends the message.
          if (lword > 0 && lword < 255)
          {
            var ch = (char)lword;
            if (typeCreated)
              messageBuffer += ch;
            else
            {
              if (ch == ':')
                typeCreated = true;
              else
                typeBuffer += ch;
            }
          }
          if (lword == 0)
          {
            // Example: the characters "PlayFile:C:\x.mp3" followed by 0 give PlayFile with payload
            // "C:\x.mp3", because only the first colon splits. Afterwards the buffers are cleared
            // and the timestamp is set back a day so the next message starts fresh.
            AppMessage(GetAppMessageType(typeBuffer), messageBuffer);
            typeBuffer = string.Empty;
            messageBuffer = string.Empty;
            typeCreated = false;
            bufferCreated = DateTime.Now.AddDays(-1);
          }
        }
      }
      // Returning false passes every message on to normal dispatch, including the ones consumed
      // here.
      return false;
    }

    /// <summary>
    /// Exact, case-sensitive match on the enum names; any other text maps to Unknown.
    /// </summary>
    private AppMessageType GetAppMessageType(string type)
    {
      switch (type)
      {
        case "PlayFile":
          return AppMessageType.PlayFile;
        case "Stop":
          return AppMessageType.Stop;
        case "PauseOn":
          return AppMessageType.PauseOn;
        case "PauseOff":
          return AppMessageType.PauseOff;
        case "MuteOn":
          return AppMessageType.MuteOn;
        case "MuteOff":
          return AppMessageType.MuteOff;
        case "Volume":
          return AppMessageType.Volume;
        case "Position":
          return AppMessageType.Position;
        case "RefreshList":
          return AppMessageType.RefreshList;
        default:
          return AppMessageType.Unknown;
      }
    }

    #endregion IMessageFilter member
  }
}
