/*
 * Finds ridge endings and bifurcations in a thinned fingerprint image and keeps those whose ridges
 * can be traced out to the edge of a small window around them. MinuExtract scans every interior
 * pixel with a crossing-number test and stores candidate (x, y, type) triples in the private
 * minutiae array, then hands the image to MinuEliminate. MinuEliminate traces each candidate's
 * branches in an 11×11 window and marks accepted endings red and bifurcations blue on a copy. For
 * each accepted point it appends five values to tMinu: x, y, type, distance to the core point, and
 * orientation difference from the core. It reads MainForm.coreX, coreY and Orientation, so these
 * must be set before MinuExtract runs, and it publishes the accepted count in MainForm.index.
 */
using System;
using System.Drawing;

namespace FingerprintSpy
{
    class Minutiae
    {
        private Bitmap bt;
        /// <summary>
        /// Holds five ints per accepted point, so its 10000 slots fit 2000 points. Writing past the
        /// end makes SetValue throw.
        /// </summary>
        public int[] tMinu = new int[10000];
        /// <summary>
        /// Holds candidate triples of x, y and type, where type is 0 for a ridge ending and 1 for a
        /// bifurcation. At most 3333 whole triples fit.
        /// </summary>
        private int[] minutiae = new int[10000];
        /// <summary>
        /// Counts the ints written to minutiae, three per candidate. It is a field and is never
        /// reset, so a second MinuExtract call on the same object appends after the first call's
        /// candidates.
        /// </summary>
        private int p = 0;
        public Bitmap MinuExtract(Bitmap bm)
        {
            // The method works on a copy and leaves the caller's bitmap untouched. The loops skip
            // the outer pixel ring so that the 3×3 patch always stays inside the image.
            Bitmap binthuImage = new Bitmap(bm);
            int width = binthuImage.Width;
            int height = binthuImage.Height;
            int i, j, x, y;
            int[,] patch = new int[3, 3];
            for (j = 1; j < height - 1; j++)
            {
                for (i = 1; i < width - 1; i++)
                {
                    for (x = 0; x < 3; x++)
                    {
                        for (y = 0; y < 3; y++)
                        {
                            // A pixel counts as ridge (1) when its red channel is 255. patch is
                            // indexed [column offset, row offset].
                            patch[x, y] = binthuImage.GetPixel(i + x - 1, j + y - 1).R == 255 ? 1 : 0;
                        }
                    }
                    if (patch[1, 1] == 1)
                    {
                        int del;
                        // Sums the changes between successive neighbours going once around the
                        // ring (0,0), (1,0), (2,0), (2,1), (2,2), (1,2), (0,2), (0,1) and back to
                        // (0,0). On a closed ring each 0-to-1 change is matched by a 1-to-0
                        // change, so del is even and del/2 is the number of separate ridge arms
                        // touching the pixel. Example: one ridge neighbour gives 2 → 1, an ending;
                        // three isolated neighbours give 6 → 3, a bifurcation; an ordinary ridge
                        // pixel gives 4 → 2 and is not stored.
                        del = Math.Abs(patch[0, 0] - patch[1, 0]) + Math.Abs(patch[1, 0] - patch[2, 0]) + Math.Abs(patch[2, 0] - patch[2, 1])
                              + Math.Abs(patch[2, 1] - patch[2, 2]) + Math.Abs(patch[2, 2] - patch[1, 2]) + Math.Abs(patch[1, 2] - patch[0, 2])
                              + Math.Abs(patch[0, 2] - patch[0, 1]) + Math.Abs(patch[0, 1] - patch[0, 0]);
                        if (del / 2 == 1)
                        {
                            // Each triple is stored as x, y, type, in that order, which is the
                            // order MinuEliminate reads back.
                            minutiae.SetValue(i, p);
                            p++;
                            minutiae.SetValue(j, p);
                            p++;
                            minutiae.SetValue(0, p);
                            p++;
                        }
                        if (del / 2 == 3)
                        {
                            minutiae.SetValue(i, p);
                            p++;
                            minutiae.SetValue(j, p);
                            p++;
                            minutiae.SetValue(1, p);
                            p++;
                        }
                    }
                }
            }
            // MinuEliminate copies binthuImage and reads its pixels, so the copy can only be
            // disposed after the call returns. The bitmap that comes back is a separate object.
            bt = MinuEliminate(binthuImage);
            binthuImage.Dispose();
            return bt;
        }

        /// <summary>
        /// Walks the candidates that MinuExtract left in minutiae up to p. It reads pixels from im
        /// and draws only on its own copy, so marks drawn for one point never change the window of
        /// a later point.
        /// </summary>
        public Bitmap MinuEliminate(Bitmap im)
        {
            Bitmap binthuImage = new Bitmap(im);
            // Counts the ints written to tMinu, five per accepted point. It restarts at 0 on each
            // call, so tMinu is overwritten from the start.
            int d = 0;
            int i;
            int x;
            int y;
            // i steps one triple at a time, and i < p - 1 admits every complete triple.
            for (i = 0; i < p - 1; i += 3)
            {
                // Window codes: 5 is ridge, 0 is background, and -1 is the candidate itself. The
                // traces overwrite 5 with branch labels 1, 2 or 3. Because the centre is -1, no
                // trace ever steps back onto the minutia.
                int[,] pat = new int[11, 11];
                pat[5, 5] = -1;
                int m = 5, n = 5;
                int interNum = 0;
                int countTermin = 0;
                int countTerminNum1 = 0;
                int countTerminNum2 = 0;
                int a = minutiae[i];
                int b = minutiae[i + 1];
                int temp;
                // The window spans a-5 to a+5 and b-5 to b+5, so this bound keeps it within pixels
                // 0 to 255 in each direction. Candidates outside the bound are dropped and leave
                // no record.
                if (a >= 5 && a <= 250 && b >= 5 && b <= 250)
                {
                    for (x = 0; x < 11; x++)
                    {
                        for (y = 0; y < 11; y++)
                        {
                            temp = im.GetPixel(a + x - 5, b + y - 5).R == 255 ? 5 : 0;
                            if (x != 5 || y != 5)
                            {
                                pat[x, y] = temp;
                            }
                        }
                    }
                    if (minutiae[i + 2] == 0)
                    {
                        // Each pass relabels every ridge neighbour of (m, n) as 1 and moves to the
                        // last one found in scan order. If no neighbour is found, the position
                        // stays and only the pass count rises. The walk ends after 26 passes or
                        // when it reaches column or row 0 or 10. Example: a straight ridge running
                        // right from the centre goes (5,5) → (6,5) → … → (10,5) in five passes.
                        while (interNum <= 25 && m < 10 && m > 0 && n < 10 && n > 0)
                        {
                            int k = m, l = n;
                            int r = m, w = n;
                            for (x = 0; x < 3; x++)
                            {
                                for (y = 0; y < 3; y++)
                                {
                                    int tra;
                                    tra = pat[r + x - 1, w + y - 1];
                                    if (tra == 5)
                                    {
                                        pat[r + x - 1, w + y - 1] = 1;
                                        k = r + x - 1;
                                        l = w + y - 1;
                                    }
                                }
                            }
                            m = k;
                            n = l;
                            interNum++;
                        }
                        // The two loops walk the top edge left to right, the right edge top to
                        // bottom, the bottom edge right to left and the left edge bottom to top.
                        // Each step onto a cell labelled 1 counts when the cell before it is
                        // unlabelled or also 1. Every edge cell is the target of exactly one step.
                        for (x = 0; x < 10; x++)
                        {
                            if ((pat[x, 0] == 0 || pat[x, 0] == 5 || pat[x, 0] == 1) && pat[x + 1, 0] == 1)
                                countTermin++;
                            if ((pat[10, x] == 0 || pat[10, x] == 5 || pat[10, x] == 1) && pat[10, x + 1] == 1)
                                countTermin++;
                        }
                        for (x = 10; x > 0; x--)
                        {
                            if ((pat[x, 10] == 0 || pat[x, 10] == 5 || pat[x, 10] == 1) && pat[x - 1, 10] == 1)
                                countTermin++;
                            if ((pat[0, x] == 0 || pat[0, x] == 5 || pat[0, x] == 1) && pat[0, x - 1] == 1)
                                countTermin++;
                        }
                        // An ending is kept only if its trace marked at least one cell on the
                        // window edge, meaning the ridge leaves the window.
                        if (countTermin != 0)
                        {
                            for (x = 0; x < 3; x++)
                            {
                                for (y = 0; y < 3; y++)
                                {
                                    // Paints a 3×3 pure red square. Recognition.Preprocessing
                                    // later copies pure red pixels onto the input image.
                                    binthuImage.SetPixel(a + x - 1, b + y - 1, Color.Red);
                                }
                            }
                            tMinu.SetValue(a, d);
                            d++;
                            tMinu.SetValue(b, d);
                            d++;
                            tMinu.SetValue(0, d);
                            d++;
                            double dis;
                            int or, co;
                            // Euclidean distance to the core, rounded to the nearest integer.
                            // Example: core (100, 120) and point (103, 124) give sqrt(9 + 16) = 5.
                            dis = (Math.Sqrt(Math.Abs(MainForm.coreX - a) * Math.Abs(MainForm.coreX - a) + Math.Abs(MainForm.coreY - b) * Math.Abs(MainForm.coreY - b)));
                            dis = Math.Round(dis, 0);
                            tMinu.SetValue((int)dis, d);
                            d++;
                            // Orientation is indexed [x, y]. The stored value is the absolute
                            // difference between the orientation here and at the core.
                            or = MainForm.Orientation[a, b];
                            co = MainForm.Orientation[MainForm.coreX, MainForm.coreY];
                            tMinu.SetValue(Math.Abs(or - co), d);
                            d++;
                        }
                    }
                    // Scans the centre's neighbourhood in x-then-y order. The first ridge
                    // neighbour becomes branch 1 and the second becomes branch 2. Every later
                    // ridge neighbour is labelled 3, with (s, t) ending at the last of them. Start
                    // points that are not found keep their default of (1, 1).
                    if (minutiae[i + 2] == 1)
                    {
                        int k = 1, l = 1, o = 1, q = 1, s = 1, t = 1, u = 1;
                        int r = m, w = n;
                        for (x = 0; x < 3; x++)
                        {
                            for (y = 0; y < 3; y++)
                            {
                                int tra;
                                tra = pat[r + x - 1, w + y - 1];
                                if (tra == 5)
                                {
                                    if (u == 1)
                                    {
                                        pat[r + x - 1, w + y - 1] = 1;
                                        k = r + x - 1;
                                        l = w + y - 1;
                                        u = 2;
                                    }
                                    else if (u == 2)
                                    {
                                        pat[r + x - 1, w + y - 1] = 2;
                                        o = r + x - 1;
                                        q = w + y - 1;
                                        u = 3;
                                    }
                                    else if (u == 3)
                                    {
                                        pat[r + x - 1, w + y - 1] = 3;
                                        s = r + x - 1;
                                        t = w + y - 1;
                                    }
                                }
                            }
                        }
                        // Branch 1 is traced from its start cell with the same walk used for
                        // endings. interNum is still 0 here, because a candidate takes only one of
                        // the two type branches.
                        m = k;
                        n = l;
                        //last termination
                        while (interNum <= 25 && m < 10 && m > 0 && n < 10 && n > 0)
                        {
                            for (x = 0; x < 3; x++)
                            {
                                for (y = 0; y < 3; y++)
                                {
                                    int tra;
                                    tra = pat[m + x - 1, n + y - 1];
                                    if (tra == 5)
                                    {
                                        pat[m + x - 1, n + y - 1] = 1;
                                        k = m + x - 1;
                                        l = n + y - 1;
                                    }
                                }
                            }
                            m = k;
                            n = l;
                            interNum++;
                        }
                        // interNum is reset before each remaining branch, so every branch gets its
                        // own 26 passes.
                        m = o;
                        n = q;
                        interNum = 0;
                        //first termination
                        while (interNum <= 25 && m < 10 && m > 0 && n < 10 && n > 0)
                        {
                            for (x = 0; x < 3; x++)
                            {
                                for (y = 0; y < 3; y++)
                                {
                                    int tra;
                                    tra = pat[m + x - 1, n + y - 1];
                                    if (tra == 5)
                                    {
                                        pat[m + x - 1, n + y - 1] = 2;
                                        o = m + x - 1;
                                        q = n + y - 1;
                                    }
                                }
                            }
                            m = o;
                            n = q;
                            interNum++;
                        }
                        m = s;
                        n = t;
                        interNum = 0;
                        //second termination
                        while (interNum <= 25 && m < 10 && m > 0 && n < 10 && n > 0)
                        {
                            for (x = 0; x < 3; x++)
                            {
                                for (y = 0; y < 3; y++)
                                {
                                    int tra;
                                    tra = pat[m + x - 1, n + y - 1];
                                    if (tra == 5)
                                    {
                                        pat[m + x - 1, n + y - 1] = 3;
                                        s = m + x - 1;
                                        t = n + y - 1;
                                    }
                                }
                            }
                            m = s;
                            n = t;
                            interNum++;
                        }
                        // Counts the edge cells of each branch with the same edge walk. A step
                        // onto a labelled cell counts only when the cell before it is unlabelled
                        // or carries the same label. For example, a step onto label 2 from a cell
                        // labelled 1 does not count.
                        for (x = 0; x < 10; x++)
                        {
                            if ((pat[x, 0] == 0 || pat[x, 0] == 5 || pat[x, 0] == 1) && pat[x + 1, 0] == 1)
                                countTermin++;
                            if ((pat[10, x] == 0 || pat[10, x] == 5 || pat[10, x] == 1) && pat[10, x + 1] == 1)
                                countTermin++;
                            if ((pat[x, 0] == 0 || pat[x, 0] == 5 || pat[x, 0] == 2) && pat[x + 1, 0] == 2)
                                countTerminNum1++;
                            if ((pat[10, x] == 0 || pat[10, x] == 5 || pat[10, x] == 2) && pat[10, x + 1] == 2)
                                countTerminNum1++;
                            if ((pat[x, 0] == 0 || pat[x, 0] == 5 || pat[x, 0] == 3) && pat[x + 1, 0] == 3)
                                countTerminNum2++;
                            if ((pat[10, x] == 0 || pat[10, x] == 5 || pat[10, x] == 3) && pat[10, x + 1] == 3)
                                countTerminNum2++;
                        }
                        for (x = 10; x > 0; x--)
                        {
                            if ((pat[x, 10] == 0 || pat[x, 10] == 5 || pat[x, 10] == 1) && pat[x - 1, 10] == 1)
                                countTermin++;
                            if ((pat[0, x] == 0 || pat[0, x] == 5 || pat[0, x] == 1) && pat[0, x - 1] == 1)
                                countTermin++;
                            if ((pat[x, 10] == 0 || pat[x, 10] == 5 || pat[x, 10] == 2) && pat[x - 1, 10] == 2)
                                countTerminNum1++;
                            if ((pat[0, x] == 0 || pat[0, x] == 5 || pat[0, x] == 2) && pat[0, x - 1] == 2)
                                countTerminNum1++;
                            if ((pat[x, 10] == 0 || pat[x, 10] == 5 || pat[x, 10] == 3) && pat[x - 1, 10] == 3)
                                countTerminNum2++;
                            if ((pat[0, x] == 0 || pat[0, x] == 5 || pat[0, x] == 3) && pat[0, x - 1] == 3)
                                countTerminNum2++;
                        }
                        // A bifurcation is kept only if all three branches reach the window edge.
                        if ((countTermin != 0 && countTerminNum1 != 0) && countTerminNum2 != 0)
                        {
                            for (x = 0; x < 3; x++)
                            {
                                for (y = 0; y < 3; y++)
                                {
                                    binthuImage.SetPixel(a + x - 1, b + y - 1, Color.Blue);
                                }
                            }
                            tMinu.SetValue(a, d);
                            d++;
                            tMinu.SetValue(b, d);
                            d++;
                            tMinu.SetValue(1, d);
                            d++;
                            double dis;
                            int or, co;
                            dis = (Math.Sqrt(Math.Abs(MainForm.coreX - a) * Math.Abs(MainForm.coreX - a) + Math.Abs(MainForm.coreY - b) * Math.Abs(MainForm.coreY - b)));
                            dis = Math.Round(dis, 0);
                            tMinu.SetValue((int)dis, d);
                            d++;
                            or = MainForm.Orientation[a, b];
                            co = MainForm.Orientation[MainForm.coreX, MainForm.coreY];
                            tMinu.SetValue(Math.Abs(or - co), d);
                            d++;
                        }
                    }
                }
            }
            // Each accepted point wrote five values, so d/5 is the accepted count.
            MainForm.index = d / 5;
            return binthuImage;
        }
    }
}
