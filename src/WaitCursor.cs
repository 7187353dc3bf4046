using System;
using System.Windows.Forms;

/// <summary>
/// Shows the wait cursor over a control while a using block runs.
/// </summary>
internal static class WaitCursor
{
    /// <summary>
    /// Sets the wait cursor on the control; disposing the result puts its former cursor back.
    /// </summary>
    public static IDisposable Begin(Control control)
    {
        Guard.RequireNotNull(control, nameof(control), false);
        return new CursorScope(control);
    }

    private sealed class CursorScope : IDisposable
    {
        private readonly Control control;
        private readonly Cursor previous;
        private bool disposed;

        public CursorScope(Control control)
        {
            this.control = control;
            this.previous = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }
            this.disposed = true;
            this.control.Cursor = this.previous;
        }
    }
}
