using System.Windows.Forms;

/// <summary>
/// Base form of the library's dialogs (through ProductForm, which adds the product details).
/// </summary>
internal class BaseForm : Form
{
}
