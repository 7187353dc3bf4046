using System.Drawing;

namespace Lorvirix.Windows.Forms
{
    /// <summary>
    /// Images of the License view. The build carries no image files, so each is a blank
    /// placeholder of the size the view shows it at, made when it is read.
    /// </summary>
    internal static class LicenseViewResources
    {
        public static Image LicenseStatusValid
        {
            get
            {
                return new Bitmap(32, 32);
            }
        }

        public static Image LicenseStatusInvalid
        {
            get
            {
                return new Bitmap(32, 32);
            }
        }
    }
}
