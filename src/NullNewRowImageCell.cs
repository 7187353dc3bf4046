/*
 * Image cell whose new-row placeholder value is null instead of a default image.
 */
using System.Windows.Forms;

sealed class NullNewRowImageCell : DataGridViewImageCell
{
    // Methods
    public override object DefaultNewRowValue
    {
        get
        {
            return null;
        }
    }
}
