using System.Windows.Forms;

/// <summary>
/// Base form of the library's dialogs (through MainForm, which adds the product details).
/// </summary>
internal class MainForm3 : Form
{
}
