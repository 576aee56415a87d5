using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.Common;

namespace JalriTix.Cad.Aca.Tags
{
    public partial class TagHandler
    {
        /// <summary>
        /// Writes the code as a dot-matrix (Data Matrix) image; like the QR code, any failure is
        /// reported and passed on, so no image is attached afterwards.
        /// </summary>
        private void CreateDotMatrixFileForActualLayout(string fileNameCode, string code)
        {
            try
            {
                BarcodeWriter writer = new BarcodeWriter
                {
                    Format = BarcodeFormat.DATA_MATRIX,
                    Options = new EncodingOptions { Width = 400, Height = 400, Margin = 0 }
                };
                using (Bitmap dotMatrixImage = writer.Write(code))
                {
                    dotMatrixImage.Save(fileNameCode, ImageFormat.Png);
                }
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nCould not write code image: " + ex.Message);
                throw;
            }
        }
    }
}
