/*
 * Exposes a stored native window handle as an IWin32Window.
 */
using System;
using System.Windows.Forms;
namespace JalriTix.Windows.Forms {
 public class JtWindowHandle:IWin32Window {private IntPtr hwnd;
  public IntPtr Handle {get {return hwnd;}}
 }
}
