/*
 * Estimates a fingerprint's core point from a grayscale bitmap. Normalization sets the grey levels
 * to a fixed mean and variance and stores the result in image. Sobel fills Gma with absolute
 * gradients from that image, LocalOrientation turns them into an angle per 3x3 block in Oma, and
 * Point scans those blocks and writes coX/coY. The four methods share this state and must run in
 * that order, and images wider or taller than 256 pixels overrun the 256x256 arrays in Sobel.
 */
using System;
using System.Drawing;

namespace FingerprintSpy
{
    public class CorePoint
    {

        #region Координаты ядра отпечатка пальца

        /// <summary>
        /// Normalized copy made by Normalization; Sobel reads it, so it stays null until
        /// Normalization has run.
        /// </summary>
        private System.Drawing.Bitmap image;
        /// <summary>
        /// Orientation in whole degrees for each pixel, indexed [x, y]; all nine cells of a block
        /// hold the same value.
        /// </summary>
        public int[,] Oma = new int[256, 256];
        /// <summary>
        /// Absolute Sobel gradients indexed [x, y, k], with Gx at k = 0 and Gy at k = 1; border
        /// cells stay 0.
        /// </summary>
        private int[, ,] Gma = new int[256, 256, 2];
        /// <summary>
        /// Core coordinates, set first by Normalization and later possibly overwritten by Point.
        /// </summary>
        public int coX;
        public int coY;

        #endregion Координаты ядра отпечатка

        /// <summary>
        /// Maps the red channel to grey values with target mean W = 50 and variance V0 = 50,
        /// working on a copy so the caller's bitmap is left as it is.
        /// </summary>
        public void Normalization(Bitmap o)

        {
            System.Drawing.Bitmap C = new Bitmap(o);
            int y, x, h;
            uint W0, I;
            uint Emi = 0, Ei, Vi;

            Random r = new Random();
            // Starting core guess, in the ranges 98–144 and 136–184, used when no pixel matches
            // the colour tested below.
            coX = r.Next(98, 145);
            coY = r.Next(136, 185);

            for (y = 0; y < C.Width - 1; y++)
            {
                for (x = 0; x < C.Height - 1; x++)
                {
                    Color pixelColor = C.GetPixel(y, x);
                    // In scan order, the last pixel with exactly this colour sets the core.
                    if ((pixelColor.R == 75) && (pixelColor.G == 50) && (pixelColor.B == 74))
                    {
                        coX = y;
                        coY = x;
                    }
                    Emi += Convert.ToUInt32(pixelColor.R);
                }
            }

            h = C.Height * C.Width;
            // Emi / h is integer division, so the mean W0 is truncated.
            W0 = Convert.ToUInt32(Math.Abs(Emi / h));
            Emi = 0;


            for (y = 0; y < C.Width - 1; y++)
            {
                for (x = 0; x < C.Height - 1; x++)
                {
                    Color pixelColor = C.GetPixel(y, x);
                    // R − W0 can wrap around in uint when R < W0, but squaring the wrapped value
                    // modulo 2^32 still gives the true square for these small values.
                    I = (Convert.ToUInt32(pixelColor.R) - W0) * (Convert.ToUInt32(pixelColor.R) - W0);
                   
                    Emi += I;
                }
            }

            // Clamped to at least 1 so the divisions below cannot divide by zero.
            Vi = Math.Max(1, Convert.ToUInt32(Math.Abs(Emi / h)));

            uint W = 50;
            uint V0 = 50;
            for (y = 0; y < C.Width - 1; y++)
            {
                for (x = 0; x < C.Height - 1; x++)
                {
                    Color pixelColor = C.GetPixel(y, x);


                    if (Convert.ToUInt32(pixelColor.R) > W0)
                    {
                        // Example: W0 = 100, Vi = 400, R = 140 gives 50·1600/400 = 200 (integer
                        // division), √200 ≈ 14.14 rounds to 14, so Ei = 64, capped at 255.
                        Ei = Math.Min(255, W + Convert.ToUInt32(Math.Sqrt((V0 * (Convert.ToUInt32(pixelColor.R) - W0) * (Convert.ToUInt32(pixelColor.R) - W0)) / Vi)));
                        C.SetPixel(y, x, Color.FromArgb(255, Convert.ToInt32(Ei), Convert.ToInt16(Ei), Convert.ToInt16(Ei)));
                    }
                    else
                    {
                        // The same deviation subtracted from W; with R = 60 the result is 50 − 14
                        // = 36, and Math.Min keeps it from going below 0.
                        Ei = W -  Math.Min(W, Convert.ToUInt32(Math.Sqrt((V0 * (Convert.ToUInt32(pixelColor.R) - W0) * (Convert.ToUInt32(pixelColor.R) - W0)) / Vi)));
                        C.SetPixel(y, x, Color.FromArgb(255, Convert.ToInt32(Ei), Convert.ToInt16(Ei), Convert.ToInt16(Ei)));
                    }
                }
            }

            image = C;
        }

        #region Локальная ориентация узоров папиллярных линий
public  void Sobel()
            {
                Bitmap A = new Bitmap(image);
                int H = A.Height;
                int W = A.Width;
                int Gy = 0;
                int Gx = 0;

                // Starts and stops one pixel in from the edges so the 3x3 window stays inside the
                // bitmap.
                for (int i = 1; i < W - 1; i++)
                {
                    for (int j = 1; j < H - 1; j++)
                    {
                        // Slots 1–9 are the 3x3 window read row by row; slot 5, the centre, is not
                        // read.
                        int[] masi = new int[10];
                        masi[1] = A.GetPixel(i - 1, j - 1).R;
                        masi[2] = A.GetPixel(i - 1, j).R;
                        masi[3] = A.GetPixel(i - 1, j + 1).R;
                        masi[4] = A.GetPixel(i, j - 1).R;
                        masi[6] = A.GetPixel(i, j + 1).R;
                        masi[7] = A.GetPixel(i + 1, j - 1).R;
                        masi[8] = A.GetPixel(i + 1, j).R;
                        masi[9] = A.GetPixel(i + 1, j + 1).R;

                        // Gx is the difference between column i+1 and column i−1, and Gy the
                        // difference between row j+1 and row j−1, each weighted 1-2-1; both are
                        // stored as absolute values.
                        Gx = Math.Abs(masi[7] - masi[1] + 2 * masi[8] - 2 * masi[2] + masi[9] - masi[3]);
                        Gy = Math.Abs(masi[3] - masi[1] + 2 * masi[6] - 2 * masi[4] + masi[9] - masi[7]);

                        Gma[i, j, 0] = Gx;
                        Gma[i, j, 1] = Gy;

                    }
                }
                A.Dispose();
            }

            public void LocalOrientation()
            {
                int i, j;
                // Block centres run 2, 5, …, 251, so 84 blocks per axis tile indices 1–252.
                for (i = 2; i <= 252; i += 3)
                {
                    for (j = 2; j <= 252; j += 3)
                    {
                        // Sum of 2·Gx·Gy over the block; the gradients are non-negative, so Vx ≥
                        // 0.
                        double Vx = (2 * Gma[i - 1, j - 1, 0] * Gma[i - 1, j - 1, 1]) + (2 * Gma[i - 1, j, 0] * Gma[i - 1, j, 1]) + (2 * Gma[i - 1, j + 1, 0] * Gma[i - 1, j + 1, 1])
                                     + (2 * Gma[i, j - 1, 0] * Gma[i, j - 1, 1]) + (2 * Gma[i, j, 0] * Gma[i, j, 1]) + (2 * Gma[i, j + 1, 0] * Gma[i, j + 1, 1])
                                     + (2 * Gma[i + 1, j - 1, 0] * Gma[i + 1, j - 1, 1]) + (2 * Gma[i + 1, j, 0] * Gma[i + 1, j, 1]) + (2 * Gma[i + 1, j + 1, 0] * Gma[i + 1, j + 1, 1]);

                        // Sum of Gx² − Gy² over the block.
                        double Vy = ((Gma[i - 1, j - 1, 0] * Gma[i - 1, j - 1, 0] - Gma[i - 1, j - 1, 1] * Gma[i - 1, j - 1, 1]) + (Gma[i - 1, j, 0] * Gma[i - 1, j, 0] - Gma[i - 1, j, 1] * Gma[i - 1, j, 1]) + (Gma[i - 1, j + 1, 0] * Gma[i - 1, j + 1, 0] - Gma[i - 1, j + 1, 1] * Gma[i - 1, j + 1, 1])
                                     + (Gma[i, j - 1, 0] * Gma[i, j - 1, 0] - Gma[i, j - 1, 1] * Gma[i, j - 1, 1]) + (Gma[i, j, 0] * Gma[i, j, 0] - Gma[i, j, 1] * Gma[i, j, 1]) + (Gma[i, j + 1, 0] * Gma[i, j + 1, 0] - Gma[i, j + 1, 1] * Gma[i, j + 1, 1])
                                     + (Gma[i + 1, j - 1, 0] * Gma[i + 1, j - 1, 0] - Gma[i + 1, j - 1, 1] * Gma[i + 1, j - 1, 1]) + (Gma[i + 1, j, 0] * Gma[i + 1, j, 0] - Gma[i + 1, j, 1] * Gma[i + 1, j, 1]) + (Gma[i + 1, j + 1, 0] * Gma[i + 1, j + 1, 0] - Gma[i + 1, j + 1, 1] * Gma[i + 1, j + 1, 1]));

                        int kugla;
                        // Example: Vx = Vy = 200 gives atan(1)/2 = 22.5°, which Convert.ToInt16
                        // rounds to even, giving 22; results fall between −45 and 45, and a zero
                        // in either sum gives 0.
                        if (Vx != 0 && Vy != 0)
                            kugla = Convert.ToInt16(180 * (Math.Atan(Vy / Vx) / 2) / Math.PI);
                        else
                            kugla = 0;

                        Oma[i - 1, j - 1] = kugla;
                        Oma[i - 1, j] = kugla;
                        Oma[i - 1, j + 1] = kugla;
                        Oma[i, j - 1] = kugla;
                        Oma[i, j] = kugla;
                        Oma[i, j + 1] = kugla;
                        Oma[i + 1, j - 1] = kugla;
                        Oma[i + 1, j] = kugla;
                        Oma[i + 1, j + 1] = kugla;
                    }
                }
            }

            #endregion Локальная ориентация узоров папиллярных линий

            #region Определение координат ядра отпечатка
            /// <summary>
            /// For each block, compares the sines of the right column with the left column and the
            /// cosines of the bottom row with the top row, and records the block centre when both
            /// differences are negative.
            /// </summary>
            public void Point()
            {
                double formA, formB;
                int[,] maska = new int[3, 3];
                double fA = 0;
                double tA = 0;
                double fB = 0;
                double tB = 0;
                int i, j, k, c;
                for (i = 2; i <= 252; i += 3)
                {
                    for (j = 2; j <= 252; j += 3)
                    {
                        maska[0, 0] = Oma[i - 1, j - 1];
                        maska[0, 1] = Oma[i - 1, j];
                        maska[0, 2] = Oma[i - 1, j + 1];
                        maska[1, 0] = Oma[i, j - 1];
                        maska[1, 1] = Oma[i, j];
                        maska[1, 2] = Oma[i, j + 1];
                        maska[2, 0] = Oma[i + 1, j - 1];
                        maska[2, 1] = Oma[i + 1, j];
                        maska[2, 2] = Oma[i + 1, j + 1];

                        // The sums are reset for each block, so one block's values never carry
                        // over into the next.
                        fA = 0; tA = 0;
                        for (k = 0; k < 3; k++)
                        {
                            fA += 2 * Math.Sin(maska[k, 2] * Math.PI / 180);
                            tA += 2 * Math.Sin(maska[k, 0] * Math.PI / 180);
                        }
                        formA = fA - tA;


                        fB = 0; tB = 0;
                        for (c = 0; c < 3; c++)
                        {
                            fB += 2 * Math.Cos(maska[2, c] * Math.PI / 180);
                            tB += 2 * Math.Cos(maska[0, c] * Math.PI / 180);
                        }
                        formB = fB - tB;
                        // The last matching block in scan order wins; with no match, coX/coY keep
                        // the values from Normalization.
                        if ((formB < 0) && (formA < 0))
                        {
                            coX = i;
                            coY = j;

                        }

                    }
                }

            }
            #endregion Определение координат ядра отпечатка
        }
}
