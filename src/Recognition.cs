/*
 * Turns a fingerprint bitmap into a distance-sorted minutia list and searches a database for the
 * stored fingerprint whose minutiae agree best. Preprocessing enhances and thins the image, finds
 * the core point and orientation field, and extracts minutiae through Minutiae. It keeps those
 * within 60 of the core, sorted by distance, in finalMin and noOfMin. StartSearch compares that
 * list with each stored fingerprint through Match and returns the best-scoring ID with its
 * statistics, so Preprocessing must run first on the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.OleDb;

namespace FingerprintSpy
{
    class Recognition
    {
        private Bitmap Fingerprint;

        private int[] minutiae = new int[10000];
        /// <summary>
        /// Holds five ints per kept minutia, so its 1000 slots fit 200 records.
        /// </summary>
        private int[] finalMin = new int[1000];
        private int tMinIndex = 0;
        private int[,] matchMatrix1;
        private int[,] matchMatrix2;
        private int noOfMin;
        private string matchedID;
        /// <summary>
        /// StartSearch never resets this field, so a later search on the same object reports only
        /// fingerprints scoring at least the earlier best.
        /// </summary>
        private double matchScore = 0;

        public Bitmap Preprocessing(Bitmap fp)
        {
            Fingerprint = fp;
            Enhance e = new Enhance();
            Fingerprint = e.enhance(fp);
            Thinning t = new Thinning();
            Fingerprint = t.ThiningPic(Fingerprint, 1);
            CorePoint cp = new CorePoint();
            // The core point is computed from the input bitmap fp, not the enhanced one. Its
            // results must reach MainForm before MinuExtract runs, because the elimination step
            // reads them.
            cp.Normalization(fp);
            cp.Sobel();
            cp.LocalOrientation();
            cp.Point();
            MainForm.coreX = cp.coX;
            MainForm.coreY = cp.coY;
            MainForm.Orientation = cp.Oma;
            Minutiae m = new Minutiae();
            Fingerprint = m.MinuExtract(Fingerprint);
            // After this line, minutiae refers to m.tMinu itself, and tMinIndex is the record
            // count published by MinuEliminate.
            minutiae = m.tMinu;
            tMinIndex = MainForm.index;
            int s = 0;
            // i points at each record's last value, so offsets i-4 to i are x, y, type, distance
            // and angle. Example: records with distances 30, 75 and 12 keep the first and third.
            for (int i = 4; i < tMinIndex * 5; i += 5)
            {
                if (minutiae[i - 1] <= 60)
                {
                    finalMin[s] = minutiae[i - 4];
                    s++;
                    finalMin[s] = minutiae[i - 3];
                    s++;
                    finalMin[s] = minutiae[i - 2];
                    s++;
                    finalMin[s] = minutiae[i - 1];
                    s++;
                    finalMin[s] = minutiae[i];
                    s++;
                }
            }
            noOfMin = s / 5;
            // Exchange sort by distance that moves all five values of a record together. Match
            // pairs rows by index windows, so this list must be in the same distance order as the
            // stored one.
            for (int i = 4; i < s; i += 5)
            {
                for (int j = i; j < s; j += 5)
                {
                    if (finalMin[i - 1] > finalMin[j - 1])
                    {
                        int temp;
                        temp = finalMin[i - 4];
                        int temp1;
                        temp1 = finalMin[i - 3];
                        int temp2;
                        temp2 = finalMin[i - 2];
                        int temp3;
                        temp3 = finalMin[i - 1];
                        int temp4;
                        temp4 = finalMin[i];
                        finalMin[i - 4] = finalMin[j - 4];
                        finalMin[i - 3] = finalMin[j - 3];
                        finalMin[i - 2] = finalMin[j - 2];
                        finalMin[i - 1] = finalMin[j - 1];
                        finalMin[i] = finalMin[j];
                        finalMin[j - 4] = temp;
                        finalMin[j - 3] = temp1;
                        finalMin[j - 2] = temp2;
                        finalMin[j - 1] = temp3;
                        finalMin[j] = temp4;
                    }
                }
            }
            // Copies the pure red and pure blue marks onto fp, so the caller's bitmap is both
            // modified and returned.
            for (int i = 1; i < fp.Width - 1; i++)
                for (int j = 1; j < fp.Height - 1; j++)
                {
                    Color color;
                    color = Fingerprint.GetPixel(i, j);
                    if (color.R == 255 && color.B == 0 && color.G == 0)
                    { fp.SetPixel(i, j, Color.Red); }
                    if (color.R == 0 && color.B == 255 && color.G == 0)
                    { fp.SetPixel(i, j, Color.Blue); }
                }
            return fp;
        }

        public string[] StartSearch()
        {
            string[] stats;
            // If the Fingerprint table has no rows, these stay four empty strings.
            string[] data = { "", "", "", "" };
            // OleDbDataAdapter.Fill opens a closed connection and closes it again afterwards, so
            // no explicit Open is needed.
            OleDbConnection con = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + MainForm.databaseDirectory + @"\Fingerprint.accdb;Jet OLEDB:Database Password=<database-password>");
            int id = 0;
            DataTable dt1;

            do
            {
                // Rebuilt on each pass because Match writes -1 into the type column of the larger
                // array, which may be this one. Columns are distance, angle and type, matching
                // matchMatrix2.
                matchMatrix1 = new int[noOfMin, 3];
                for (int i = 4, j = 0; j < noOfMin; j++, i += 5)
                {
                    matchMatrix1[j, 0] = finalMin[i - 1];
                    matchMatrix1[j, 1] = finalMin[i];
                    matchMatrix1[j, 2] = finalMin[i - 2];
                }
                string SQL;
                // The whole table is read again on each pass, and row id selects the current
                // candidate.
                SQL = "SELECT * FROM Fingerprint";
                OleDbDataAdapter dap = new OleDbDataAdapter(SQL, con);
                DataSet ds = new DataSet();
                dap.Fill(ds, "List");
                GC.Collect();
                dt1 = ds.Tables["List"];
                if (dt1.Rows.Count == 0) break;
                string fingerprintID = dt1.Rows[id]["Fingerprint_ID"].ToString();

                string SQL1;
                // OLE DB binds ? markers by position, so the parameter's name is not used for
                // binding.
                SQL1 = "SELECT * FROM Minutiae WHERE Fingerprint_ID = ?";
                OleDbDataAdapter dap1 = new OleDbDataAdapter(SQL1, con);
                dap1.SelectCommand.Parameters.AddWithValue("@Fingerprint_ID", fingerprintID);
                DataSet ds1 = new DataSet();
                dap1.Fill(ds1, "list");
                GC.Collect();
                DataTable dt;
                dt = ds1.Tables["list"];
                matchMatrix2 = new int[dt.Rows.Count, 3];
                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    // Convert.ToInt16 throws OverflowException for values outside the short range.
                    matchMatrix2[k, 0] = Convert.ToInt16(dt.Rows[k]["Distance"]);
                    matchMatrix2[k, 1] = Convert.ToInt16(dt.Rows[k]["Angle"]);
                    matchMatrix2[k, 2] = Convert.ToInt16(dt.Rows[k]["Type"]);
                }
                // Sorted by distance like finalMin, so rows with the same index are comparable.
                for (int r = 0; r < matchMatrix2.GetLength(0); r++)
                {
                    for (int q = r; q < matchMatrix2.GetLength(0); q++)
                    {
                        if (matchMatrix2[r, 0] > matchMatrix2[q, 0])
                        {
                            int temp;
                            temp = matchMatrix2[r, 0];
                            int temp1;
                            temp1 = matchMatrix2[r, 1];
                            int temp2;
                            temp2 = matchMatrix2[r, 2];
                            matchMatrix2[r, 0] = matchMatrix2[q, 0];
                            matchMatrix2[r, 1] = matchMatrix2[q, 1];
                            matchMatrix2[r, 2] = matchMatrix2[q, 2];
                            matchMatrix2[q, 0] = temp;
                            matchMatrix2[q, 1] = temp1;
                            matchMatrix2[q, 2] = temp2;
                        }
                    }
                }
                Match m = new Match();
                stats = m.Matching(matchMatrix1, matchMatrix2);
                double score = Convert.ToDouble(stats[2]);
                // With >=, a later fingerprint with an equal score replaces an earlier one. Since
                // matchScore starts at 0, the first fingerprint is recorded even with no pairs,
                // while a NaN score never passes.
                if (score >= matchScore)
                {
                    matchScore = score;
                    matchedID = fingerprintID;
                    // data holds the ID, the compared minutia count, the pair count and the
                    // percentage.
                    data[0] = matchedID;
                    data[1] = stats[0];
                    data[2] = stats[1];
                    data[3] = stats[2];
                }
                // The search ends after the last row or once the best score reaches 95.
                id++;
            } while (id < dt1.Rows.Count && matchScore < 95);
            con.Close();
            return data;
        }
    }
}
