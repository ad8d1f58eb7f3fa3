/*
 * Declares the Windows taskbar's ITaskbarList3 COM interface by its interface ID, so managed code
 * can set button progress, thumbnail toolbar buttons, overlay icons, tooltips and thumbnail clips.
 * COM calls these methods by vtable slot, so their order must match the native interface exactly;
 * reordering or removing one calls the wrong native method.
 */
using System;
using System.Runtime.InteropServices;

namespace Evmevio.Windows7.Native
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
    internal interface ITaskbarList3
    {
        /// <summary>
        /// PreserveSig with a void return discards the HRESULT, so failures of the first six
        /// methods pass silently.
        /// </summary>
        [PreserveSig]
        void HrInit();
        
        [PreserveSig]
        void AddTab([In]IntPtr hwnd);
        
        [PreserveSig]
        void DeleteTab([In]IntPtr hwnd);
        
        [PreserveSig]
        void ActivateTab([In]IntPtr hwnd);
        
        [PreserveSig]
        void SetActiveAlt([In]IntPtr hwnd);
        
        [PreserveSig]
        void MarkFullscreenWindow([In]IntPtr hwnd, [In, MarshalAs(UnmanagedType.Bool)] bool fullscreen);
        
        /// <summary>
        /// From here on, a failing HRESULT is turned into a COMException.
        /// </summary>
        void SetProgressValue([In] IntPtr hwnd, [In] UInt64 ullCompleted, [In] UInt64 ullTotal);

        void SetProgressState([In] IntPtr hwnd, [In] TBPFLAG tbpFlags);

        void RegisterTab([In]IntPtr hwndTab, [In] IntPtr hwndMDI);

        void UnregisterTab([In]IntPtr hwndTab);

        void SetTabOrder([In]IntPtr hwndTab, [In]IntPtr hwndInsertBefore);

        void SetTabActive([In]IntPtr hwndTab, [In]IntPtr hwndMDI, [In]TBATFLAG tbatFlags);

        /// <summary>
        /// The array is passed as a native array; buttonsCount is sent separately and should match
        /// its length.
        /// </summary>
        void ThumbBarAddButtons([In] IntPtr hwnd, [In] UInt32 buttonsCount, [In, MarshalAs(UnmanagedType.LPArray)] THUMBBUTTON[] buttons);

        void ThumbBarUpdateButtons([In]IntPtr hwnd, [In]UInt32 buttonsCount, [In,MarshalAs(UnmanagedType.LPArray)]THUMBBUTTON[] buttons);

        void ThumbBarSetImageList([In]IntPtr hwnd, [In]IntPtr imageListHandle);

        void SetOverlayIcon([In]IntPtr hwnd, [In]SafeHandle iconHandle, [In]string description);

        void SetThumbnailTooltip([In] IntPtr hwnd, [In, MarshalAs(UnmanagedType.LPWStr)] string tip);

        void SetThumbnailClip([In] IntPtr hwnd, [In] RECT clip);
    }
}
