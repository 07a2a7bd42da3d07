/*
 * Loads and saves Media Center PC offload settings through the shared ini objects held on
 * DoTaskMain. On load it fills the share-path label and the radio pair from the user's Login
 * section and the MCPC settings. Done either copies the login server and credentials into the MCPC
 * settings and starts the agent service, or clears them. Every exit, including errors and Cancel,
 * closes the MDI parent, so the form must be shown as an MDI child.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ServiceProcess;

namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    public partial class MCPCSetting : Form
    {
        /// <summary>
        /// Fallbacks used when a key is absent from the ini data.
        /// </summary>
        const string defaultServerName = "SERVER";
        const string defaultOffloadLocation = "\\Videos\\Recorded TV";
        const string defaultAgentServiceName = "Agent";

        public MCPCSetting(string strServername)
        {
            InitializeComponent();
        }

        // Paint the form on Load event
        private void MCPCSetting_Load(object sender, EventArgs e)
        {
            try
            {
                // The Login section is selected and reloaded before reading, since the same object
                // is shared with other forms.
                DoTaskMain.iniUserSpecificSettings.WorkingSection = "Login";
                DoTaskMain.iniUserSpecificSettings.Load();

                string serverName = DoTaskMain.iniUserSpecificSettings.GetString("ServerName", defaultServerName);

                string offloadLocation = DoTaskMain.iniMCPCSettings.GetString("OffloadLocation", defaultOffloadLocation);
                // With the defaults this yields \\SERVER\Videos\Recorded TV.
                lblMCPPath.Text = "\\\\" + serverName + offloadLocation;

                // A missing Enabled key reads as false, so Disable starts checked.
                rdEnable.Checked = DoTaskMain.iniMCPCSettings.GetBoolean("Enabled", false);
                rdDisable.Checked = !rdEnable.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.MdiParent.Close();
            }

        }


        private void btnMCPCancel_Click(object sender, EventArgs e)
        {
            this.MdiParent.Close();
        }

        private void btnMCPDone_Click(object sender, EventArgs e)
        {
            if (rdEnable.Checked)
            {
                DoTaskMain.iniUserSpecificSettings.WorkingSection = "Login";
                DoTaskMain.iniUserSpecificSettings.Load();
                string serverName = DoTaskMain.iniUserSpecificSettings.GetString("ServerName", defaultServerName);
                string agentServiceName = DoTaskMain.iniMCPCSettings.GetString("AgentServiceName", defaultAgentServiceName);

                DoTaskMain.iniMCPCSettings.SetString("ServerName", DoTaskMain.iniUserSpecificSettings.GetString("ServerName", defaultServerName));
                DoTaskMain.iniMCPCSettings.SetString("UserName", DoTaskMain.iniUserSpecificSettings.GetString("UserName", ""));
                DoTaskMain.iniMCPCSettings.SetString("password", DoTaskMain.iniUserSpecificSettings.GetString("password", ""));
                DoTaskMain.iniMCPCSettings.SetBoolean("RemapDrive", true);
                DoTaskMain.iniMCPCSettings.SetBoolean("Enabled", true);
                // Settings are saved before the service is started.
                DoTaskMain.iniMCPCSettings.Save();

                try
                {
                    using (ServiceController controller = new ServiceController(agentServiceName))
                    {
                        // Only a Stopped service is started; other states are left as they are,
                        // and a failure is only reported, so the form still closes.
                        if (controller.Status == ServiceControllerStatus.Stopped)
                        {
                            controller.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }


            }
            else
            {
                // Disabling blanks the copied credentials but still leaves RemapDrive set to true.
                DoTaskMain.iniMCPCSettings.SetString("ServerName", "");
                DoTaskMain.iniMCPCSettings.SetString("UserName", "");
                DoTaskMain.iniMCPCSettings.SetString("password", "");
                DoTaskMain.iniMCPCSettings.SetBoolean("RemapDrive", true);
                DoTaskMain.iniMCPCSettings.SetBoolean("Enabled", false);
                DoTaskMain.iniMCPCSettings.Save();
            }

            this.MdiParent.Close();
        }

    }
}
