using System.Windows;

namespace Velnera {
  static class CAPI {
    public static void SetFullScreenMode(Window window) {
      // A maximized window is restored first, so that maximizing again without a border covers
      // the taskbar.
      if (window.WindowState == WindowState.Maximized)
        window.WindowState = WindowState.Normal;
      window.WindowStyle = WindowStyle.None;
      window.ResizeMode = ResizeMode.NoResize;
      window.WindowState = WindowState.Maximized;
    }
    public static void SetNormalMode(Window window, WindowStyle style, ResizeMode resizeMode) {
      window.WindowState = WindowState.Normal;
      window.WindowStyle = style;
      window.ResizeMode = resizeMode;
    }
  }
}
