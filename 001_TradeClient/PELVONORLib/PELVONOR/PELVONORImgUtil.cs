using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PELVONOR.Utils
{
    public static class PELVONORImgUtil
    {
        /// <summary>
        /// A brush of an image of the program, path from its root, e.g. "/Images/quota_12.png".
        /// </summary>
        public static Brush LoadImgBrushWithPath(string path)
        {
            return new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + path)));
        }
    }
}
