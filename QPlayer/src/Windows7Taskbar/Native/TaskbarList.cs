using System.Runtime.InteropServices;

namespace Evmevio.Windows7.Native
{
    /// <summary>
    /// The Windows taskbar (CLSID_TaskbarList), reached through ITaskbarList3.
    /// </summary>
    [ComImport]
    [Guid("56FDF344-FD6D-11d0-958A-006097C9A090")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class TaskbarList
    {
    }
}
