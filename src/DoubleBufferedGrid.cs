using System.Windows.Forms;

/// <summary>
/// DoubleBuffered is protected on Control; live updates repaint the grid often, and buffering
/// keeps it from flickering.
/// </summary>
internal sealed class DoubleBufferedGrid : DataGridView
{
    public void SetDoubleBuffered(bool value)
    {
        this.DoubleBuffered = value;
    }
}
