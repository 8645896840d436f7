/*
 * Thins white strokes down to one-pixel skeletons using the Zhang–Suen scheme. Each round runs two
 * subiterations over the interior pixels. Each scan only records deletable pixels and blackens
 * them after the scan ends, so every decision in a scan sees the image as it was when that scan
 * began. Rounds repeat until a subiteration deletes nothing.
 */
using System.Drawing;

namespace FingerprintSpy
{
    public class Thinning
    {
        public Bitmap ThiningPic(Bitmap b, int stage)
        {
            ProcessBox2 c2 = new ProcessBox2();
            ProcessBox c = new ProcessBox();
            // Stage 0 shows c and any other value shows c2, but both objects are created and both
            // are disposed before returning.
            if (stage == 0)
            {
                c.Show();
            }
            else
            {
                c2.Show();
            }
            Bitmap result = new Bitmap(b);
            int width = b.Width, height = b.Height, m = 0;

            bool end = false;
            // block[x, y] holds the 3x3 neighbourhood with the column offset first: block[1,0] is
            // above, block[2,1] is right, block[1,2] is below and block[0,1] is left.
            int[,] block = new int[3, 3];
            // Flat list of x, y pairs for marked pixels, with m as the next free slot. One scan
            // can mark at most 5,000,000 pixels before the index goes out of range.
            int[] mark = new int[10000000];


            do
            {
                // Starting at 1 and stopping before the edge keeps the 3x3 window inside the
                // image, so the one-pixel border is never tested or changed.
                for (int j = 1; j < height - 1; j++)
                {
                    for (int i = 1; i < width - 1; i++)
                    {
                        bool step_1 = false, step_2 = false, step_3 = false, step_4 = false;
                        for (int k = 0; k < 3; k++)
                        {
                            for (int l = 0; l < 3; l++)
                            {
                                // Only an exact 255 counts as foreground, and every other value
                                // counts as background.
                                block[l, k] = (result.GetPixel(i + l - 1, j + k - 1).R == 255) ? 1 : 0;
                            }
                        }
                        if (block[1, 1] == 1)
                        {
                            int neighbours = block[0, 0] + block[1, 0] + block[2, 0] + block[0, 1] + block[2, 1] + block[0, 2] + block[1, 2] + block[2, 2];
                            // Two to six white neighbours are required: fewer means an endpoint or
                            // an isolated pixel, more means an interior pixel, and neither kind is
                            // removed.
                            if ((neighbours >= 2) && (neighbours <= 6))
                            {
                                step_1 = true;
                            }
                            // Counts 0-to-1 changes walking clockwise from the top pixel around
                            // the ring and back to it. Exactly one change means the white
                            // neighbours form a single run, so removing the center cannot split
                            // the stroke. For example, with only the top and top-right pixels
                            // white, the only change is top-left 0 to top 1, so crossing is 1.
                            int crossing = 0;
                            if ((block[1, 0] == 0) && (block[2, 0] == 1)) crossing++;
                            if ((block[2, 0] == 0) && (block[2, 1] == 1)) crossing++;
                            if ((block[2, 1] == 0) && (block[2, 2] == 1)) crossing++;
                            if ((block[2, 2] == 0) && (block[1, 2] == 1)) crossing++;
                            if ((block[1, 2] == 0) && (block[0, 2] == 1)) crossing++;
                            if ((block[0, 2] == 0) && (block[0, 1] == 1)) crossing++;
                            if ((block[0, 1] == 0) && (block[0, 0] == 1)) crossing++;
                            if ((block[0, 0] == 0) && (block[1, 0] == 1)) crossing++;
                            if (crossing == 1)
                            {
                                step_2 = true;
                            }
                            // In the first subiteration, top, right or bottom must be black, and
                            // right, bottom or left must be black, which peels the south-east
                            // boundary and north-west corners.
                            if ((block[1, 0] * block[2, 1] * block[1, 2]) == 0)
                            {
                                step_3 = true;
                            }
                            if ((block[2, 1] * block[1, 2] * block[0, 1]) == 0)
                            {
                                step_4 = true;
                            }
                            if (step_1 && step_2 && step_3 && step_4)
                            {
                                // Deletion is deferred, so the rest of this scan still treats this
                                // pixel as white.
                                mark.SetValue(i, m);
                                m++;
                                mark.SetValue(j, m);
                                m++;
                            }
                        }
                    }
                }
                // Blackens the queued pixels, stepping by two to read each x, y pair.
                for (int n = 0; n < m - 1; n = n + 2)
                {
                    int cord1 = mark[n], cord2 = mark[n + 1];
                    result.SetPixel(cord1, cord2, Color.Black);
                }
                // If the first subiteration deleted nothing, thinning ends without running the
                // second.
                if (m != 0)
                {
                    m = 0;
                    for (int j = 1; j < height - 1; j++)
                    {
                        for (int i = 1; i < width - 1; i++)
                        {
                            bool step_1 = false, step_2 = false, step_3 = false, step_4 = false;
                            for (int k = 0; k < 3; k++)
                            {
                                for (int l = 0; l < 3; l++)
                                {
                                    block[l, k] = (result.GetPixel(i + l - 1, j + k - 1).R == 255) ? 1 : 0;
                                }
                            }
                            if (block[1, 1] == 1)
                            {
                                int neighbours = block[0, 0] + block[1, 0] + block[2, 0] + block[0, 1] + block[2, 1] + block[0, 2] + block[1, 2] + block[2, 2];
                                if ((neighbours >= 2) && (neighbours <= 6))
                                {
                                    step_1 = true;
                                }
                                int crossing = 0;
                                if ((block[1, 0] == 0) && (block[2, 0] == 1)) crossing++;
                                if ((block[2, 0] == 0) && (block[2, 1] == 1)) crossing++;
                                if ((block[2, 1] == 0) && (block[2, 2] == 1)) crossing++;
                                if ((block[2, 2] == 0) && (block[1, 2] == 1)) crossing++;
                                if ((block[1, 2] == 0) && (block[0, 2] == 1)) crossing++;
                                if ((block[0, 2] == 0) && (block[0, 1] == 1)) crossing++;
                                if ((block[0, 1] == 0) && (block[0, 0] == 1)) crossing++;
                                if ((block[0, 0] == 0) && (block[1, 0] == 1)) crossing++;
                                if (crossing == 1)
                                {
                                    step_2 = true;
                                }
                                // The second subiteration uses the mirrored side tests: top, right
                                // or left must be black, and top, bottom or left must be black.
                                if ((block[1, 0] * block[2, 1] * block[0, 1]) == 0)
                                {
                                    step_3 = true;
                                }
                                if ((block[1, 0] * block[1, 2] * block[0, 1]) == 0)
                                {
                                    step_4 = true;
                                }
                                if (step_1 && step_2 && step_3 && step_4)
                                {
                                    mark.SetValue(i, m);
                                    m++;
                                    mark.SetValue(j, m);
                                    m++;
                                }
                            }
                        }
                    }
                    for (int n = 0; n < m - 1; n = n + 2)
                    {
                        int cord1 = mark[n], cord2 = mark[n + 1];
                        result.SetPixel(cord1, cord2, Color.Black);
                    }
                    // Any deletion here starts another round, and none means the skeleton is
                    // stable.
                    if (m != 0)
                    {
                        end = false;
                    }
                    else
                    {
                        end = true;
                    }
                }
                else end = true;
            } while (!end);
            c.Dispose();
            c2.Dispose();
            return result;
        }
    }
}
