/*
 * Turns the image into black and white row by row, so dark ridges become white foreground for the
 * thinning step: a pixel whose red value is below 100 becomes white, and any other pixel becomes
 * black. In each row, everything left of the first pixel whose red reaches 120 is forced to black.
 */
using System.Drawing;

namespace FingerprintSpy
{
    class Enhance
    {
        public Bitmap enhance(Bitmap x)
        {
            Bitmap result = new Bitmap(x);
            int width = result.Width;
            int height = result.Height;
            RectangleF cloneRect = new RectangleF(0, 0, width, height);
            Bitmap tempPic = result.Clone(cloneRect, System.Drawing.Imaging.PixelFormat.Undefined);
            result.Dispose();

            // Both loops stop one short, so the last row and the last column keep their original
            // colors.
            for (int i = 0; i < height - 1; i++)
            {
                bool firstBright = true;
                for (int j = 0; j < width - 1; j++)
                {
                    Color pixelColor = tempPic.GetPixel(j, i);

                    // The threshold test below uses the color read before this fill, so the pixel
                    // at j is rewritten right after being blackened.
                    if (pixelColor.R >= 120 && firstBright)
                    {
                        for (int m = j; m >= 0; m--)
                        {
                            tempPic.SetPixel(m, i, Color.Black);
                        }
                        firstBright = false;
                    }
                    int pixelColorR = pixelColor.R;
                    int c = 0;
                    if (pixelColorR < 100) c = 255;
                    else c = 0;
                    Color tempColor = Color.FromArgb(255, c, c, c);
                    tempPic.SetPixel(j, i, tempColor);
                }
            }
            return tempPic;
        }
    }

}
