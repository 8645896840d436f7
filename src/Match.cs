/*
 * Scores how closely two minutia lists agree. Each list is an N×3 array whose rows hold a
 * distance, an angle and a type, and the caller sorts both lists by distance first. Rows with the
 * same index therefore describe minutiae at similar distances. For each row of the shorter list,
 * the code searches a five-row window of the longer list around the same index and counts the
 * first row with the same type that lies within 5 in both distance and angle. A paired row of the
 * longer list has its type overwritten with -1, so it cannot pair twice, and the caller's array is
 * changed. The result is three strings: the row count of the shorter list, the number of pairs and
 * the percentage matched.
 */
using System;

namespace FingerprintSpy
{
    class Match
    {
        /// <summary>
        /// When both arrays have the same row count, fingerprint1 is treated as the shorter list,
        /// so fingerprint2 is the array that gets modified.
        /// </summary>
        public string[] Matching(int[,] fingerprint1, int[,] fingerprint2)
        {
            // Each row of minNumSet adds at most one to this count, so it never exceeds
            // minNumSet's row count.
            int match = 0;
            bool firstIsSmaller = fingerprint1.GetLength(0) <= fingerprint2.GetLength(0);
            int[,] minNumSet = firstIsSmaller ? fingerprint1 : fingerprint2;
            int[,] maxNumSet = firstIsSmaller ? fingerprint2 : fingerprint1;
            // Every pairing test checks this flag first, so once a row of minNumSet has paired,
            // the rest of its window is skipped and the lowest-index candidate wins.
            bool rightFlag = false;
            // Every branch below tests five consecutive rows of maxNumSet: rows i-2 to i+2 in the
            // middle, rows 0 to 4 for i = 0 and 1, and the last five rows for the last two
            // positions. Example with 20 rows in maxNumSet: i = 7 tests rows 5 to 9, and both i =
            // 18 and i = 19 test rows 15 to 19. Because minNumSet is never longer, i never passes
            // the last row of maxNumSet.
            for (int i = 0; i < minNumSet.GetLength(0); i++)
            {
                rightFlag = false;
                // This block handles every position up to the third-from-last row of maxNumSet.
                // The two blocks after it cover i = length-2 and i = length-1, and the three
                // ranges do not overlap.
                if (i <= maxNumSet.GetLength(0) - 3)
                {
                    if (i == 0)
                    {
                        // For the first row, j runs through rows 0 to 4.
                        for (int j = i; j <= 4; j++)
                        {
                            // Pairing rule used by every test: equal type in column 2, then at
                            // most 5 apart in column 0 (distance) and column 1 (angle). Example:
                            // (40, 12, 1) pairs with (44, 9, 1) because the differences are 4 and
                            // 3, but not with (46, 12, 1) because the distance differs by 6.
                            if (minNumSet[0, 2] == maxNumSet[j, 2] && rightFlag == false)
                            {
                                if (Math.Abs(minNumSet[0, 0] - maxNumSet[j, 0]) <= 5 && Math.Abs(minNumSet[0, 1] - maxNumSet[j, 1]) <= 5)
                                {
                                    // A row marked -1 fails the type test against any non-negative
                                    // type, which takes it out of reach of later rows of
                                    // minNumSet.
                                    maxNumSet[j, 2] = -1;
                                    match++;
                                    rightFlag = true;
                                }
                            }
                        }
                    }
                    else if (i == 1)
                    {
                        // The second row uses rows 0 to 4, from i-1 up to i+3, so the window does
                        // not start before row 0.
                        if (minNumSet[1, 2] == maxNumSet[i - 1, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[1, 0] - maxNumSet[i - 1, 0]) <= 5 && Math.Abs(minNumSet[1, 1] - maxNumSet[i - 1, 1]) <= 5)
                            {
                                maxNumSet[i - 1, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[1, 2] == maxNumSet[i, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[1, 0] - maxNumSet[i, 0]) <= 5 && Math.Abs(minNumSet[1, 1] - maxNumSet[i, 1]) <= 5)
                            {
                                maxNumSet[i, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[1, 2] == maxNumSet[i + 1, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[1, 0] - maxNumSet[i + 1, 0]) <= 5 && Math.Abs(minNumSet[1, 1] - maxNumSet[i + 1, 1]) <= 5)
                            {
                                maxNumSet[i + 1, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[1, 2] == maxNumSet[i + 2, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[1, 0] - maxNumSet[i + 2, 0]) <= 5 && Math.Abs(minNumSet[1, 1] - maxNumSet[i + 2, 1]) <= 5)
                            {
                                maxNumSet[i + 2, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[1, 2] == maxNumSet[i + 3, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[1, 0] - maxNumSet[i + 3, 0]) <= 5 && Math.Abs(minNumSet[1, 1] - maxNumSet[i + 3, 1]) <= 5)
                            {
                                maxNumSet[i + 3, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                    }
                    else
                    {
                        // The general window is i-2 to i+2. The condition i <= length-3 keeps i+2
                        // inside maxNumSet.
                        if (minNumSet[i, 2] == maxNumSet[i - 2, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 2, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 2, 1]) <= 5)
                            {
                                maxNumSet[i - 2, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[i, 2] == maxNumSet[i - 1, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 1, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 1, 1]) <= 5)
                            {
                                maxNumSet[i - 1, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[i, 2] == maxNumSet[i, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[i, 0] - maxNumSet[i, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i, 1]) <= 5)
                            {
                                maxNumSet[i, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[i, 2] == maxNumSet[i + 1, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[i, 0] - maxNumSet[i + 1, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i + 1, 1]) <= 5)
                            {
                                maxNumSet[i + 1, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                        if (minNumSet[i, 2] == maxNumSet[i + 2, 2] && rightFlag == false)
                        {
                            if (Math.Abs(minNumSet[i, 0] - maxNumSet[i + 2, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i + 2, 1]) <= 5)
                            {
                                maxNumSet[i + 2, 2] = -1;
                                match++;
                                rightFlag = true;
                            }
                        }
                    }
                }
                // At the second-to-last position, the window shifts left to rows i-3 to i+1, where
                // i+1 is the final row.
                if (i == maxNumSet.GetLength(0) - 2)
                {
                    if (minNumSet[i, 2] == maxNumSet[i - 3, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 3, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 3, 1]) <= 5)
                        {
                            maxNumSet[i - 3, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i - 2, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 2, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 2, 1]) <= 5)
                        {
                            maxNumSet[i - 2, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i - 1, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 1, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 1, 1]) <= 5)
                        {
                            maxNumSet[i - 1, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i, 1]) <= 5)
                        {
                            maxNumSet[i, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i + 1, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i + 1, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i + 1, 1]) <= 5)
                        {
                            maxNumSet[i + 1, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                }
                // At the last row of maxNumSet, the window is rows i-4 to i.
                if (i == maxNumSet.GetLength(0) - 1)
                {
                    if (minNumSet[i, 2] == maxNumSet[i - 4, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 4, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 4, 1]) <= 5)
                        {
                            maxNumSet[i - 4, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i - 3, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 3, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 3, 1]) <= 5)
                        {
                            maxNumSet[i - 3, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i - 2, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 2, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 2, 1]) <= 5)
                        {
                            maxNumSet[i - 2, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i - 1, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i - 1, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i - 1, 1]) <= 5)
                        {
                            maxNumSet[i - 1, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                    if (minNumSet[i, 2] == maxNumSet[i, 2] && rightFlag == false)
                    {
                        if (Math.Abs(minNumSet[i, 0] - maxNumSet[i, 0]) <= 5 && Math.Abs(minNumSet[i, 1] - maxNumSet[i, 1]) <= 5)
                        {
                            maxNumSet[i, 2] = -1;
                            match++;
                            rightFlag = true;
                        }
                    }
                }
            }
            // The fraction is rounded to four decimals before scaling. Example: 7 pairs out of 9
            // rows gives 0.7777…, which rounds to 0.7778 and becomes about 77.78. With no rows in
            // minNumSet, 0/0 makes the ratio NaN.
            double matchmin = match, ratio;
            double minNum = minNumSet.GetLength(0);
            double res = (matchmin / minNum);
            ratio = (Math.Round(res, 4) * 100d);
            // The caller reads index 2 as the score, index 0 as the compared minutia count and
            // index 1 as the pair count.
            string[] stats = { minNumSet.GetLength(0).ToString(), match.ToString(), ratio.ToString() };
            return stats;
        }

    }
}
