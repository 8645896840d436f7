using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace FingerprintSpy.Tests
{
    public class RecognitionTests
    {
        private static Bitmap Preprocess(Recognition recognition, string print)
        {
            return recognition.Preprocessing(new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "prints", print)));
        }

        private static string[] Search(string print)
        {
            Recognition recognition = new Recognition();
            Preprocess(recognition, print);
            MainForm.databaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return recognition.StartSearch();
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
            Assert.Equal(37, MainForm.index);
        }

        [Fact]
        public void StartSearchFindsEnrolledPrintAndScoresOtherLower()
        {
            Assert.Equal(new[] { "2", "11", "11", "100" }, Search("2.png"));
            Assert.Equal(new[] { "2", "10", "5", "50" }, Search("3.png"));
        }

        [Fact]
        public void MatchingComparesTypeAndDistanceOfTheSameMinutia()
        {
            int[,] found = { { 200, 0, 0 }, { 210, 0, 0 }, { 220, 0, 0 }, { 50, 0, 1 } };
            int[,] enrolled = { { 10, 0, 1 }, { 20, 0, 0 }, { 50, 0, 0 }, { 80, 0, 0 }, { 90, 0, 0 } };
            Assert.Equal("0", new Match().Matching(found, enrolled)[1]);
        }
    }
}
