namespace JalriTix.Cad.Acd.Utilities.Ribbon
{
    using System.IO;
    using System.Windows.Media.Imaging;

    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// Converts a System.Drawing bitmap into a WPF BitmapImage by saving it as PNG into a memory
    /// stream and using that stream as the image source.
    /// </summary>
    public class Images
    {
        static public BitmapImage getBitmap(Bitmap image)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);

            BitmapImage res = new BitmapImage();
            res.BeginInit();
            res.StreamSource = ms;
            res.EndInit();
            return res;
        }
    }
}
