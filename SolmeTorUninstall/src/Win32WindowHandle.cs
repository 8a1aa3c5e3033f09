using System;
using System.Windows.Forms;

namespace SelnoLio {
  /// <summary>
  /// Wraps a raw native window handle as an IWin32Window, storing it unchanged and never checking
  /// it.
  /// </summary>
  internal sealed class Win32WindowHandle : IWin32Window {
    private readonly IntPtr _handle;

    public Win32WindowHandle(IntPtr handle) {
      _handle = handle;
    }

    public IntPtr Handle {
      get { return _handle; }
    }
  }
}
