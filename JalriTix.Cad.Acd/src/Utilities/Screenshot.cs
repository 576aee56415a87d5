/*
 * Captures the screen area covered by an AutoCAD window and saves it as an image in the given
 * format. Any error is shown in a message box instead of being thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using Autodesk.AutoCAD.Windows;

namespace JalriTix.Cad.Acd.Utilities
{
    public class Screenshot
    {            
        public static void ScreenShotToFile(Window wd, string filename, int top, int bottom, int left, int right, ImageFormat format){
            try {
                // Location and size are taken in physical screen pixels.
                Point p = wd.GetLocation();
                Size sz = wd.GetSize();
                // The bitmap is sized to the whole window.
                Bitmap bmp = new Bitmap(sz.Width, sz.Height, PixelFormat.Format32bppArgb);
                using (bmp) {
                    using (Graphics g = Graphics.FromImage(bmp)) {
                        // Copies whatever is visible on screen at the window's position, including
                        // anything that overlaps it.
                        g.CopyFromScreen(p.X, p.Y, 0, 0, sz, CopyPixelOperation.SourceCopy);
                        bmp.Save(filename, format);
                    }
                }
              } catch (Exception exc) {
                  System.Windows.Forms.MessageBox.Show(exc.Message);
              }
        }
    }
}
