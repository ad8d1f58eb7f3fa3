/*
 * Win32 RECT layout: four edge coordinates in native field order for interop calls.
 */
using System.Runtime.InteropServices;

namespace Evmevio.Windows7.Native
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
