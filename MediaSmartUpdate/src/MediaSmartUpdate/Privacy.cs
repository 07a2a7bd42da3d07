/*
 * Shows the privacy policy as RTF from resources in a read-only text box, and closes the window
 * when its button is clicked.
 */
using System;
using System.Windows.Forms;

namespace MediaSmartUpdate
{
    public partial class Privacy : Form
    {
        public Privacy()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates richTextBox1.
            richTextBox1.Rtf = Properties.Resources.HP_Update_Privacy_Policy;
        }

        #region Events

        #region Buttons

        private void hpButton1_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion Buttons
        #endregion Events

    }
}
