/*
 * Shows a license view and turns its boolean result into a DialogResult: OK when ShowView returns
 * true, otherwise None. Callers pick one of three ways to fill the view: from a product, from a
 * product with an owner window, or by patching the view's own request.
 */
using System;
using System.Windows.Forms;
using Lorvirix.Windows.Forms;

static class LicenseDialog
{
    public static DialogResult Show(ProductInfo product)
    {
        Guard.RequireNotNull(product, Strings.Get(796035302), false);

        var view = new LicenseView();
        view.SetInfo(product);
        if (view.ShowView())
        {
            return DialogResult.OK;
        }

        // A false result maps to None, not Cancel.
        return DialogResult.None;
    }

    public static DialogResult ShowForOwner(ProductInfo product, IWin32Window owner)
    {
        Guard.RequireNotNull(product, Strings.Get(796035302), false);

        var view = new LicenseView();
        view.SetInfo(product);
        if (view.ShowView(owner))
        {
            return DialogResult.OK;
        }

        return DialogResult.None;
    }

    public static DialogResult ShowWithOptions(
        LicenseManager parentLicenses,
        string licenseKey,
        object user,
        AboutOptions? level,
        System.Version maxVersion)
    {
        var view = new LicenseView();
        var request = view.GetInfo();

        // Each null argument keeps the value already in the request.
        request.SetSettings(parentLicenses ?? request.GetSettings());
        // If Resolve yields null for the key, the existing product name stays.
        request.SetProductName(FileLocator.Resolve(licenseKey) ?? request.GetProductName());
        request.SetContext(user ?? request.GetContext());
        request.SetOptions(level ?? request.GetOptions());
        request.SetFileVersion(maxVersion ?? request.GetFileVersion());

        if (view.ShowView())
        {
            return DialogResult.OK;
        }

        return DialogResult.None;
    }
}
