using System;
using System.Drawing;
using System.Windows.Forms;

namespace RWey.Utilities.Extensions
{
  public static class Extensions
  {
    public static Point Center(this Rectangle rect)
    {
      return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
    }

    public static int Clamp(this int value, int min, int max)
    {
      return value < min ? min : (value > max ? max : value);
    }

    /// <summary>
    /// Runs the action on the control's UI thread, or directly while the control has no window
    /// handle yet (as during the form's constructor) or is already on that thread.
    /// </summary>
    public static void Invoke<T>(this T control, Action<T> action) where T : Control
    {
      if (control.InvokeRequired)
        control.Invoke(action, control);
      else
        action(control);
    }
  }
}
