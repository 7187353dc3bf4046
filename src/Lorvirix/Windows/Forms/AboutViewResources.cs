using System.Drawing;

namespace Lorvirix.Windows.Forms
{
    /// <summary>
    /// Images of the About view. The build carries no image files, so each is a blank
    /// placeholder of the size the view shows it at, made when it is read.
    /// </summary>
    internal static class AboutViewResources
    {
        public static Image Lorvirix
        {
            get
            {
                return new Bitmap(251, 63);
            }
        }
    }
}
