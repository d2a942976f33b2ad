using System;
using System.Windows;
using System.Windows.Input;
using ReflectionStudio.Core.Events;

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>
    /// Shows the wait cursor over the control and its message in the status while a using block
    /// runs, and gives the control its cursor back when disposed.
    /// </summary>
    public class LongOperation : IDisposable
    {
        readonly FrameworkElement control;
        readonly Cursor cursor;

        public LongOperation(FrameworkElement control, string message)
        {
            this.control = control;
            cursor = control.Cursor;
            control.Cursor = Cursors.Wait;
            EventDispatcher.Instance.RaiseStatus(message, StatusEventType.Normal);
        }

        public void Dispose()
        {
            control.Cursor = cursor;
        }
    }
}
