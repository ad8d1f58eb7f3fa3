/*
 * Native flag values used by ITaskbarList3 and THUMBBUTTON; each number must match the Windows
 * definition.
 */
using System;

namespace Evmevio.Windows7.Native
{
    [Flags]
    internal enum TBPFLAG
    {
        /// <summary>
        /// This value is zero, so HasFlag(TBPF_NOPROGRESS) is always true; compare for equality
        /// instead.
        /// </summary>
        TBPF_NOPROGRESS = 0x00000000,
        TBPF_INDETERMINATE = 0x00000001,
        TBPF_NORMAL = 0x00000002,
        TBPF_ERROR = 0x00000004,
        TBPF_PAUSED = 0x00000008
    }

    [Flags]
    internal enum THBMASK : uint
    {
        THB_BITMAP = 0x00000001,
        THB_ICON = 0x00000002,
        THB_TOOLTIP = 0x00000004,
        THB_FLAGS = 0x00000008
    }

    [Flags]
    internal enum THBFLAGS : uint
    {
        /// <summary>
        /// Enabled is zero, meaning the absence of other flags rather than a bit that can be
        /// tested.
        /// </summary>
        THBF_ENABLED = 0x00000000,
        THBF_DISABLED = 0x00000001,
        THBF_DISMISSONCLICK = 0x00000002,
        THBF_NOBACKGROUND = 0x00000004,
        THBF_HIDDEN = 0x00000008
    }

    /// <summary>
    /// Unlike the others, this enum has no Flags attribute.
    /// </summary>
    internal enum TBATFLAG
    {
        TBATF_USEMDITHUMBNAIL = 0x00000001,
        TBATF_USEMDILIVEPREVIEW = 0x00000002
    }
}
