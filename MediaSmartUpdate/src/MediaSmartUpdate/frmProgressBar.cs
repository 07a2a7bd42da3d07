using System;
using System.Windows.Forms;

namespace MediaSmartUpdate
{
    /// <summary>
    /// Handler for the progress dialog's Cancel event.
    /// </summary>
    public delegate void ProgressBarEventHandler(object sender, ProgressBarEventArgs e);

    /// <summary>
    /// Progress dialog of the update checks: a label, a progress bar and a Cancel button.
    /// </summary>
    public partial class frmProgressBar : Form
    {
        private int percentage;

        public event ProgressBarEventHandler Cancel;

        public frmProgressBar()
        {
            InitializeComponent();
        }

        public string ProgressLabel
        {
            get { return lblProgress.Text; }
            set { lblProgress.Text = value; }
        }

        /// <summary>
        /// The bar shows the value within 0 to 100; the value itself is kept as set.
        /// </summary>
        public int ProgressPercentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
            }
        }

        public void HideCancel()
        {
            btnCancel.Visible = false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (Cancel != null)
                Cancel(this, new ProgressBarEventArgs(e));
        }
    }
}
