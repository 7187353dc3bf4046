/*
 * Shows an about view for a product. The first two overloads take a ready ProductInfo, checked
 * through Guard, and show it with no owner or with an owner window. The third starts from the
 * view's own info and replaces only the parts for which the caller passed a value.
 */
using System;
using System.Windows.Forms;
using Lorvirix.Windows.Forms;

static class AboutDialogs
{

    #region Library members

    public static void ShowAbout( ProductInfo info )
    {
        Guard.RequireNotNull( info, nameof( info ), false );
        AboutView view = new AboutView();
        view.SetInfo( info );
        view.ShowView();
    }

    public static void ShowAbout( ProductInfo info, IWin32Window owner )
    {
        Guard.RequireNotNull( info, nameof( info ), false );
        AboutView view = new AboutView();
        view.SetInfo( info );
        view.ShowView( owner );
    }

    /// <summary>
    /// A null or blank argument keeps the value already in the view's info. Settings is not guarded
    /// here, so null is allowed and keeps the existing settings.
    /// </summary>
    public static void ShowAbout( LicenseManager settings, string productName, object productIcon, AboutOptions? options, Version version, string description )
    {
        AboutView view = new AboutView();
        ProductInfo info = view.GetInfo();
        info.SetSettings( settings ?? info.GetSettings() );
        info.SetProductName( FileLocator.NullIfBlank( productName ) ?? info.GetProductName() );
        info.SetContext( productIcon ?? info.GetContext() );
        // Description is the one exception: it falls back to an empty string, not to the view's
        // current description.
        info.SetDescription( FileLocator.NullIfBlank( description ) ?? String.Empty );
        info.SetOptions( options ?? info.GetOptions() );
        info.SetFileVersion( version ?? info.GetFileVersion() );
        view.ShowView();
    }

    #endregion

}
