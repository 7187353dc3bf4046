/*
 * Base form that records product name and file version for the entry assembly, filling missing
 * values from the Application settings. When its handle is created, it centres on screen if no
 * form is open, otherwise on its parent.
 */
using System;
using System.Windows.Forms;

class ProductForm : BaseForm
{
    private ProductInfo info;

    // Methods
    public ProductForm()
    {
        ProductInfo info = ProductInfo.CreateForEntryAssembly();
        if (info.GetProductName() == null)
        {
            info.SetProductName(Application.ProductName);
        }
        if (info.GetFileVersion() == null)
        {
            // The Version constructor throws if ProductVersion is not a dotted numeric version
            // string.
            info.SetFileVersion(new Version(Application.ProductVersion));
        }
        this.SetInfo(info);
    }

    public ProductInfo GetInfo()
    {
        return this.info;
    }

    public void SetInfo(ProductInfo value)
    {
        this.info = value;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        if (Application.OpenForms.Count == 0)
        {
            base.StartPosition = FormStartPosition.CenterScreen;
        }
        else
        {
            base.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
