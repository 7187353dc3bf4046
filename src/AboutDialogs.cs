using System;
using System.Windows.Forms;
using Lorvirix.Windows.Forms;

static class AboutDialogs
{

    #region Library members

    public static void ShowAbout( ProductInfo library )
    {
        Guard.RequireNotNull( library, nameof( library ), false );
        AboutView view = new AboutView();
        view.SetInfo( library );
        view.ShowView();
    }

    public static void ShowAbout( ProductInfo library, IWin32Window owner )
    {
        Guard.RequireNotNull( library, nameof( library ), false );
        AboutView view = new AboutView();
        view.SetInfo( library );
        view.ShowView( owner );
    }

    /// <summary>
    /// Each null argument keeps the default the view already holds, except description, which
    /// becomes empty.
    /// </summary>
    public static void ShowAbout( LicenseManager settings, string productName, object context, AboutOptions? options, Version version, string description )
    {
        AboutView view = new AboutView();
        ProductInfo info = view.GetInfo();
        info.SetSettings( settings ?? info.GetSettings() );
        // A name the lookup cannot resolve to null falls back to the view's current product name.
        info.SetProductName( FileLocator.ValueOrName( productName ) ?? info.GetProductName() );
        info.SetContext( context ?? info.GetContext() );
        info.SetDescription( FileLocator.ValueOrName( description ) ?? String.Empty );
        info.SetOptions( options ?? info.GetOptions() );
        info.SetFileVersion( version ?? info.GetFileVersion() );
        view.ShowView();
    }

    #endregion

}
