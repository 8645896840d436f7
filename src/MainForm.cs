/*
 * Runs the main window, which takes one fingerprint image through three steps: open it, find its
 * minutiae, then search the database. Opening scales the chosen file to 256 x 256 and creates a
 * new Recognition. Preprocessing replaces the shown bitmap with the one Recognition returns.
 * Search shows the four strings StartSearch returns. Button enabling makes the steps run only in
 * that order, each once per opened image. The static fields are shared by the whole process, and
 * tests reassign databaseDirectory before searching.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FingerprintSpy
{
    public partial class MainForm : Form
    {
        public static int coreX;
        public static int coreY;
        public static int[,] Orientation;
        public static int index;
        public static string databaseDirectory = Application.StartupPath;

        private Recognition recognition;

        public MainForm()
        {
            InitializeComponent();
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The loaded image is copied into a new Bitmap so it can be disposed at once, which
            // releases the file that Image.FromFile keeps open; the previous picture is disposed
            // before being replaced.
            using (Image image = Image.FromFile(openFileDialog.FileName))
            {
                pictureBox.Image?.Dispose();
                pictureBox.Image = new Bitmap(image, 256, 256);
            }
            recognition = new Recognition();
            labelResult.Text = "";
            buttonPreprocess.Enabled = true;
            buttonSearch.Enabled = false;
        }

        private void buttonPreprocess_Click(object sender, EventArgs e)
        {
            // The cast holds because buttonOpen_Click always stores a Bitmap; disabling the button
            // afterwards keeps the same image from being preprocessed twice.
            pictureBox.Image = recognition.Preprocessing((Bitmap)pictureBox.Image);
            buttonPreprocess.Enabled = false;
            buttonSearch.Enabled = true;
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            // The four strings are id, minutiae compared, minutiae matched and score, in that
            // order; with an empty database the tests expect all four empty.
            string[] data = recognition.StartSearch();
            labelResult.Text = "Fingerprint_ID: " + data[0] + "\nMinutiae compared: " + data[1]
                + "\nMinutiae matched: " + data[2] + "\nScore: " + data[3] + " %";
            buttonSearch.Enabled = false;
        }

        #region Windows Form Designer generated code

        private PictureBox pictureBox;
        private Button buttonOpen;
        private Button buttonPreprocess;
        private Button buttonSearch;
        private Label labelResult;
        private OpenFileDialog openFileDialog;

        private void InitializeComponent()
        {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonPreprocess = new System.Windows.Forms.Button();
            this.buttonSearch = new System.Windows.Forms.Button();
            this.labelResult = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox.Location = new System.Drawing.Point(12, 12);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(258, 258);
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(285, 12);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(160, 30);
            this.buttonOpen.Text = "Open fingerprint...";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonPreprocess
            // 
            this.buttonPreprocess.Enabled = false;
            this.buttonPreprocess.Location = new System.Drawing.Point(285, 48);
            this.buttonPreprocess.Name = "buttonPreprocess";
            this.buttonPreprocess.Size = new System.Drawing.Size(160, 30);
            this.buttonPreprocess.Text = "Find minutiae";
            this.buttonPreprocess.Click += new System.EventHandler(this.buttonPreprocess_Click);
            // 
            // buttonSearch
            // 
            this.buttonSearch.Enabled = false;
            this.buttonSearch.Location = new System.Drawing.Point(285, 84);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(160, 30);
            this.buttonSearch.Text = "Search database";
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // labelResult
            // 
            this.labelResult.Location = new System.Drawing.Point(285, 126);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(200, 80);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Images|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|All files|*.*";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(500, 282);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonPreprocess);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.labelResult);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FingerprintSpy";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
