/*
 * Supplies the bitmaps for buttons, menus, the tree and the loading indicator, plus the English
 * texts shown when a server's certificate fails a check. Every image method builds a fresh blank
 * bitmap of a fixed size, so a control's layout does not change with the image content. Most icon
 * methods are typed object, so callers cast them to Image, while TreeImages, GetRefreshImage and
 * GetSaveFileImage return Image directly.
 */
using System.Drawing;

/// <summary>
/// The program's images and certificate prompt texts. The image art is not part of this source, so
/// each image is a blank placeholder of the size its control expects, made at run time.
/// </summary>
internal static class Icons
{
    /// <summary>
    /// Each call allocates a new Bitmap that nothing else keeps, so the caller owns it and its
    /// disposal; repeated calls never share one instance.
    /// </summary>
    private static Image Blank(int width, int height)
    {
        return new Bitmap(width, height);
    }

    public static object About() => Blank(16, 16);

    public static object AddProject() => Blank(16, 16);

    public static object Connect() => Blank(16, 16);

    public static object Copy() => Blank(16, 16);

    public static object CopyValue() => Blank(16, 16);

    public static object Export() => Blank(16, 16);

    public static object ExportCode() => Blank(16, 16);

    public static object GoUp() => Blank(16, 16);

    /// <summary>
    /// The loading image is 66 by 66 pixels, unlike the 16 by 16 icons around it.
    /// </summary>
    public static object Loading() => Blank(66, 66);

    public static object NodeSet() => Blank(16, 16);

    public static object Open() => Blank(16, 16);

    public static object Read() => Blank(16, 16);

    public static object Refresh() => Blank(16, 16);

    public static object Remove() => Blank(16, 16);

    public static object Save() => Blank(16, 16);

    /// <summary>
    /// A strip one pixel wide and 25 high, matching the height of the toolbar it backs.
    /// </summary>
    public static object ToolbarBackground() => Blank(1, 25);

    public static object TrafficGreen() => Blank(16, 16);

    public static object TrafficRed() => Blank(16, 16);

    public static object Write() => Blank(16, 16);

    /// <summary>
    /// The tree's 17 images side by side, one 16x16 image each.
    /// </summary>
    public static Image TreeImages() => Blank(16 * 17, 16);

    public static Image GetRefreshImage() => Blank(16, 16);

    public static Image GetSaveFileImage() => Blank(16, 16);

    /// <summary>
    /// Each certificate text is a fixed sentence that names one failed check, so the caller can
    /// list several of them before asking a question.
    /// </summary>
    public static string CertificateInvalid() => "The server's certificate is not valid.";

    public static string CertificateUntrusted() => "The server's certificate is not trusted.";

    public static string CertificateChainIncomplete() => "The chain of the server's certificate is incomplete.";

    public static string CertificateUriInvalid() => "The application URI of the server's certificate does not match the server.";

    public static string CertificateHostNameInvalid() => "The host name of the server's certificate does not match the server's address.";

    public static string CertificateUseNotAllowed() => "The server's certificate may not be used for this purpose.";

    public static string CertificateRevocationUnknown() => "It is not known whether the server's certificate has been revoked.";

    public static string CertificateRevoked() => "The server's certificate has been revoked.";

    public static string CertificateTimeInvalid() => "The server's certificate is not valid at this time.";

    public static string CertificateIssuerUseNotAllowed() => "The issuer of the server's certificate may not issue certificates.";

    public static string CertificateIssuerRevocationUnknown() => "It is not known whether the issuer's certificate has been revoked.";

    public static string CertificateIssuerRevoked() => "The issuer's certificate has been revoked.";

    public static string CertificateIssuerTimeInvalid() => "The issuer's certificate is not valid at this time.";

    public static string AcceptCertificateQuestion() => "Do you want to accept the certificate and connect?";

    /// <summary>
    /// {0} is a composite format item, so this text must go through string.Format with the peer's
    /// name as the first argument.
    /// </summary>
    public static string TrustPeerQuestion() => "Do you want to trust the certificate of {0} from now on?";
}
