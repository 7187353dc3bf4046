using System.Drawing;

namespace Lorvirix.Windows.Forms
{
    /// <summary>
    /// Images of the Evaluation view. The build carries no image files, so each is a blank
    /// placeholder of the size the view shows it at, made when it is read.
    /// </summary>
    internal static class EvaluationViewResources
    {
        public static Image Warning
        {
            get
            {
                return new Bitmap(32, 32);
            }
        }
    }
}
