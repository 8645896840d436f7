/*
 * A ProcessBox form that only renames itself and gives its window a recognition title.
 */
namespace FingerprintSpy
{
    public partial class ProcessBox2 : ProcessBox
    {
        public ProcessBox2()
        {
            // Runs after the base constructor, so this name and title replace any the base class
            // set.
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProcessBox2
            // 
            this.Name = "ProcessBox2";
            this.Text = "FingerprintSpy: recognition";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
