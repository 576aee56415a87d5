using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalriTix.Calc.UI.Helper
{
    /// <summary>
    /// Resolves content files (icons, syntax definition) relative to the folder of this assembly.
    /// </summary>
    public class GetSourcesBase
    {
        public string GetFile(string path)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(GetSourcesBase).Assembly.Location), path);
        }

        public ImageSource SourceImg(string path)
        {
            return new BitmapImage(new Uri(GetFile(path)));
        }
    }
}
