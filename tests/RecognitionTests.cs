/*
 * xUnit tests that drive Recognition and Match the way MainForm does: preprocess a print from the
 * prints folder beside the test binary, then search a database. Preprocessing is checked through
 * the colours of the returned bitmap, with red for endings and blue for bifurcations, and through
 * the static MainForm.index, which is expected to be zero when no minutiae exist. MainForm.index
 * and MainForm.databaseDirectory are static, so every test that sets or reads them shares that
 * state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace FingerprintSpy.Tests
{
    public class RecognitionTests
    {
        private static Bitmap Preprocess(Recognition recognition, string print)
        {
            return recognition.Preprocessing(new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "prints", print)));
        }

        /// <summary>
        /// The directory is set just before StartSearch, so the search uses the folder passed to
        /// this call.
        /// </summary>
        private static string[] Search(string print, string databaseDirectory)
        {
            Recognition recognition = new Recognition();
            Preprocess(recognition, print);
            MainForm.databaseDirectory = databaseDirectory;
            return recognition.StartSearch();
        }

        // Black ridges on a white 256 x 256 print: '#' is a ridge pixel, '>' a ridge from there to the right edge
        private static Bitmap Draw(int left, int top, params string[] rows)
        {
            Bitmap drawing = new Bitmap(256, 256);
            using (Graphics graphics = Graphics.FromImage(drawing))
            {
                graphics.Clear(Color.White);
            }
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].Length; x++)
                {
                    if (rows[y][x] == '#')
                    {
                        drawing.SetPixel(left + x, top + y, Color.Black);
                    }
                    // A '>' fills from its own column to x = 255 inclusive, and testing the
                    // character in the condition leaves other cells untouched. For example, '>' at
                    // column 5 with left 50 fills x = 55 to 255.
                    for (int i = left + x; rows[y][x] == '>' && i < 256; i++)
                    {
                        drawing.SetPixel(i, top + y, Color.Black);
                    }
                }
            }
            return drawing;
        }

        [Fact]
        public void MainWindowOpens()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void PreprocessingMarksEndingsRedAndBifurcationsBlue()
        {
            Bitmap shown = Preprocess(new Recognition(), "1.png");
            int red = 0, blue = 0;
            for (int x = 0; x < shown.Width; x++)
            {
                for (int y = 0; y < shown.Height; y++)
                {
                    int argb = shown.GetPixel(x, y).ToArgb();
                    red += argb == Color.Red.ToArgb() ? 1 : 0;
                    blue += argb == Color.Blue.ToArgb() ? 1 : 0;
                }
            }
            Assert.True(red > 0 && blue > 0);
            // This reads the value left by the Preprocess call above, which is 36 for 1.png.
            Assert.Equal(36, MainForm.index);
        }

        [Fact]
        public void MinutiaeFollowEachRidgeToTheWindowBorder()
        {
            // A fork whose outer branches curve back before they leave the 11 x 11 window around it
            Bitmap fork = new Recognition().Preprocessing(Draw(50, 50,
                "",
                "  #######",
                " #       #",
                "  ##      >",
                "    #",
                "     >",
                "    #",
                "  ##      >",
                " #       #",
                "  #######"));
            // (55, 55) is the fork point: row 5, column 5 of the drawing placed at (50, 50), where
            // the middle '>' starts.
            Assert.Equal(Color.Blue.ToArgb(), fork.GetPixel(55, 55).ToArgb());
            // A short ridge ending inside the window of its ending, beside a ridge that crosses that window
            Bitmap fragment = new Recognition().Preprocessing(Draw(100, 96, ">", "", "", "", "       ####"));
            // (107, 100) is the first pixel of the short ridge, at column 7 of row 4 from (100,
            // 96). The full-width line at y = 96 crosses its 11 x 11 window, and that ending must
            // not be marked red.
            Assert.NotEqual(Color.Red.ToArgb(), fragment.GetPixel(107, 100).ToArgb());
        }

        [Fact]
        public void PreprocessingTakesBlankImages()
        {
            Bitmap blank = new Bitmap(256, 256);
            using (Graphics graphics = Graphics.FromImage(blank))
            {
                graphics.Clear(Color.FromArgb(110, 110, 110));
            }
            // A flat grey image has no ridges, so no minutiae are expected.
            new Recognition().Preprocessing(blank);
            Assert.Equal(0, MainForm.index);
            // A white speck lies far above the mean of an image this even
            blank.SetPixel(128, 128, Color.White);
            new Recognition().Preprocessing(blank);
            Assert.Equal(0, MainForm.index);
        }

        [Fact]
        public void StartSearchFindsEnrolledPrintAndScoresOtherLower()
        {
            // Print 2 is enrolled, so all 11 minutiae match for 100 %. Print 3 still names id 2 as
            // its best match, with 3 of 10 matched, giving 30 %.
            Assert.Equal(new[] { "2", "11", "11", "100" }, Search("2.png", AppDomain.CurrentDomain.BaseDirectory));
            Assert.Equal(new[] { "2", "10", "3", "30" }, Search("3.png", AppDomain.CurrentDomain.BaseDirectory));
        }

        [Fact]
        public void StartSearchInAnEmptyDatabaseFindsNothing()
        {
            // Creates a temporary database folder whose Fingerprint.sql keeps only the CREATE
            // lines of the shipped script, giving the tables but no rows.
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllLines(Path.Combine(empty, "Fingerprint.sql"), File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fingerprint.sql"))
                .Where(line => line.StartsWith("CREATE")));
            Assert.Equal(new[] { "", "", "", "" }, Search("2.png", empty));
        }

        [Fact]
        public void MatchingComparesTypeAndDistanceOfEachCandidate()
        {
            // Each row is distance, a column that is zero throughout, then type. No found row
            // shares both distance and type with an enrolled row, since the one at 50 has type 1
            // where the enrolled one has 0, so the matched count at index 1 is "0".
            int[,] found = { { 200, 0, 0 }, { 210, 0, 0 }, { 220, 0, 0 }, { 50, 0, 1 } };
            int[,] enrolled = { { 10, 0, 1 }, { 20, 0, 0 }, { 50, 0, 0 }, { 80, 0, 0 }, { 90, 0, 0 } };
            Assert.Equal("0", new Match().Matching(found, enrolled)[1]);
            // The candidate at 20 has the type of the minutia at 50 but not its distance: the one at 50 matches
            int[,] found2 = { { 10, 0, 1 }, { 50, 0, 0 } };
            int[,] enrolled2 = { { 10, 0, 1 }, { 20, 0, 0 }, { 50, 0, 0 }, { 80, 0, 0 }, { 90, 0, 0 } };
            Assert.Equal("2", new Match().Matching(found2, enrolled2)[1]);
        }
    }
}
