/*
 * Wraps a native icon handle in a SafeHandle so that DestroyIcon is called when it is released,
 * unless the wrapper was created as not owning the handle. A zero handle counts as invalid, and
 * equality and hashing follow the raw handle value.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Evmevio.Windows7.Native;

namespace Evmevio.Windows7
{
  internal class IconHandle : SafeHandle
  {
    internal IconHandle()
      : this((IntPtr)0)
    {
    }

    [SecurityTreatAsSafe, SecurityCritical]
    internal IconHandle(IntPtr ptr)
      : base(ptr, true)
    {
    }

    [SecurityCritical]
    [SecurityTreatAsSafe]
    internal IconHandle(IntPtr ptr, bool ownsHandle)
      : base(ptr, ownsHandle)
    {
    }

    public override bool IsInvalid
    {
      [SecurityCritical, SecurityTreatAsSafe] get { return handle == IntPtr.Zero; }
    }

    public HandleRef MakeHandleRef(object wrapper)
    {
      return new HandleRef(wrapper, handle);
    }

    public override bool Equals(object obj)
    {
      IconHandle rhs = obj as IconHandle;
      return rhs != null && rhs.handle.Equals(handle);
    }

    public override int GetHashCode()
    {
      return handle.ToInt32();
    }

    [SecurityCritical]
    protected override bool ReleaseHandle()
    {
      // The result of DestroyIcon reports to the SafeHandle whether the release succeeded.
      return Win32.DestroyIcon(handle);
    }
  }
}
