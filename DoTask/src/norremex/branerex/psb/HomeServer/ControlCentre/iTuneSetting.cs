/*
 * A borderless MDI child form. Cancel closes the parent form, which ends Application.Run, and Done
 * first calls MediaAggregator.SyncWithServer and then closes the parent.
 */
using System;
using System.Windows.Forms;
using MediaAggregation;

namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    public partial class iTuneSetting : Form
    {
        public iTuneSetting()
        {
            InitializeComponent();
        }

        private void btniTuneCancel_Click(object sender, EventArgs e)
        {
            this.MdiParent.Close();
        }

        // Copy this computer's iTunes library to the server's Music share
        private void btniTuneDone_Click(object sender, EventArgs e)
        {
            new MediaAggregator().SyncWithServer();
            this.MdiParent.Close();
        }
    }
}
