/*
 * Owns one unmanaged pointer and frees it with the Marshal call matching its AllocMethod, either
 * from Dispose or else from the finalizer. Zeroing the pointer after freeing makes a second
 * release do nothing.
 */
namespace JaldeMex.Platform.DigitalSignatures.Tools
{
  using System;
  using System.Runtime.InteropServices;

  internal sealed class UnmanagedPointer : IDisposable
  {
    private IntPtr m_ptr;
    private AllocMethod m_meth;

    internal UnmanagedPointer(IntPtr ptr, AllocMethod method)
    {
      m_meth = method;
      m_ptr = ptr;
    }

    ~UnmanagedPointer()
    {
      this.Dispose(false);
    }

    private void Dispose(bool disposing)
    {
      if (m_ptr != IntPtr.Zero)
      {
        if (m_meth == AllocMethod.HGlobal)
        {
          Marshal.FreeHGlobal(m_ptr);
        }
        else if (m_meth == AllocMethod.CoTaskMem)
        {
          Marshal.FreeCoTaskMem(m_ptr);
        }

        m_ptr = IntPtr.Zero;
      }
      if (disposing)
      {
        GC.SuppressFinalize(this);
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Returns IntPtr.Zero once the pointer has been disposed.
    /// </summary>
    public static implicit operator IntPtr(UnmanagedPointer ptr)
    {
      return ptr.m_ptr;
    }
  }
}
