/*
 * Shows a borderless form with four values fetched from a server over HTTP, and closes its MDI
 * parent when the user is finished. On load it reads the server name and a URL path from two
 * sections of the shared user-settings store and joins them into an http address. It then collects
 * the text nodes of the XML reply into a fixed array and copies four of them into empty value
 * labels beside fixed captions. Both buttons, and any failure during loading, close the parent
 * window, not just this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.IO;


namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    public class UpdateSoftwareSetting :System.Windows.Forms.Form
    {
        /// <summary>
        /// Fallback values passed to GetString when the settings store has no entry for the key.
        /// </summary>
        const string defaultServerName = "SERVER";
        const string defaultSWUpdtURL = "/MediaSmartUpdate/rest/version";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnDone;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label txtSerialNumber;
        private System.Windows.Forms.Label lblProductNumber;
        private System.Windows.Forms.Label txtProductNumber;
        private System.Windows.Forms.Label lblBioisNumber;
        private System.Windows.Forms.Label strBOISNumber;
        private System.Windows.Forms.Label lblSoftwareUpdate;
        private System.Windows.Forms.Label txtSoftwareVersion;
        private System.Windows.Forms.Label lblOnlinesupport;
        private System.Windows.Forms.Label strOnlineSupport;
        private System.Windows.Forms.Label lblMCPHeading;

        public UpdateSoftwareSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once on load: reads the server name and URL path, then fills the four value labels
        /// from the server's XML reply.
        /// </summary>
        private void UpdateSoftwareSetting_Load(object sender, System.EventArgs e)
        {
            // Counts the text nodes read so far, and is also the next free index in straValue.
            int iCount = 0;
            try 
            {
                // Each section is selected and loaded before its key is read, so these two steps
                // must stay in front of each GetString.
                DoTaskMain.iniUserSpecificSettings.WorkingSection = "Login";
                DoTaskMain.iniUserSpecificSettings.Load();
                string ServerName = DoTaskMain.iniUserSpecificSettings.GetString("ServerName", defaultServerName);
                DoTaskMain.iniUserSpecificSettings.WorkingSection = "HPSU";
                DoTaskMain.iniUserSpecificSettings.Load();
                string strURL = DoTaskMain.iniUserSpecificSettings.GetString("URL", defaultSWUpdtURL);
                // The server name becomes the host part as it stands, with no check on its form.
                strURL = "http://" + ServerName + strURL;
                HttpWebRequest Myrequestdata = (HttpWebRequest) WebRequest.Create(strURL);
                // Sends the logged-on Windows user's credentials to the server.
                Myrequestdata.Credentials = CredentialCache.DefaultCredentials;
                HttpWebResponse Myresponsedata = (HttpWebResponse) Myrequestdata.GetResponse();
                Stream StreamdataRecieved = Myresponsedata.GetResponseStream();
                XmlTextReader Readingtags = new XmlTextReader(StreamdataRecieved);
                // Stops the reader from fetching external resources named in the reply.
                Readingtags.XmlResolver = null;
                Readingtags.WhitespaceHandling = WhitespaceHandling.None;
                string[] straValue = new string[8];
                while (Readingtags.Read())
                     {
                        switch(Readingtags.NodeType)
                        {
                            // Elements, attributes, CDATA and other node kinds are ignored, so a
                            // value sent as CDATA would not be counted or shown.
                            default:
                                break;
                            case XmlNodeType.Text:
                            {
                                // A ninth text node overruns the array, and the catch below
                                // handles it.
                                straValue[iCount]= Readingtags.Value;   
                                iCount++;
                        break;
                            }
                        }
                    }
                // Closing the response also releases the stream the reader was using.
                Myresponsedata.Close();

                // Only the odd slots are shown, so the reply must list its text nodes in this
                // fixed order; the even slots are read but never displayed. Fewer than eight
                // leaves nulls, and ToString then throws into the catch below.
                lblSoftwareUpdate.Text = straValue[1].ToString();
                lblBioisNumber.Text = straValue[3].ToString();
                lblProductNumber.Text = straValue[5].ToString();
                lblSerialNumber.Text = straValue[7].ToString();
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.Message);
                // Any failure closes the whole parent window. This needs the form to be shown as
                // an MDI child, since MdiParent is otherwise null.
                MdiParent.Close();
            }
        }

        /// <summary>
        /// Cancel and Done do the same thing, because the form only displays values and has nothing
        /// to save.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.MdiParent.Close();
        }

        private void btnDone_Click(object sender, System.EventArgs e)
        {
            this.MdiParent.Close();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// The value labels sit at x=299 with zero width and AutoSize on, so they grow to fit the
        /// text set on load. Each caption is at x=138 on the same row.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblOnlinesupport = new System.Windows.Forms.Label();
            this.strOnlineSupport = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.txtSerialNumber = new System.Windows.Forms.Label();
            this.lblProductNumber = new System.Windows.Forms.Label();
            this.txtProductNumber = new System.Windows.Forms.Label();
            this.lblBioisNumber = new System.Windows.Forms.Label();
            this.strBOISNumber = new System.Windows.Forms.Label();
            this.lblSoftwareUpdate = new System.Windows.Forms.Label();
            this.txtSoftwareVersion = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.lblMCPHeading = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::DoTask.Properties.Resources.footer_empty;
            this.pictureBox3.Location = new System.Drawing.Point(0, 291);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(552, 96);
            this.pictureBox3.TabIndex = 13;
            this.pictureBox3.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.groupBox2.Controls.Add(this.lblMCPHeading);
            this.groupBox2.Controls.Add(this.lblOnlinesupport);
            this.groupBox2.Controls.Add(this.strOnlineSupport);
            this.groupBox2.Controls.Add(this.lblSerialNumber);
            this.groupBox2.Controls.Add(this.txtSerialNumber);
            this.groupBox2.Controls.Add(this.lblProductNumber);
            this.groupBox2.Controls.Add(this.txtProductNumber);
            this.groupBox2.Controls.Add(this.lblBioisNumber);
            this.groupBox2.Controls.Add(this.strBOISNumber);
            this.groupBox2.Controls.Add(this.lblSoftwareUpdate);
            this.groupBox2.Controls.Add(this.txtSoftwareVersion);
            this.groupBox2.Location = new System.Drawing.Point(0, 43);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(552, 247);
            this.groupBox2.TabIndex = 14;
            this.groupBox2.TabStop = false;
            // 
            // lblOnlinesupport
            // 
            this.lblOnlinesupport.AutoSize = true;
            this.lblOnlinesupport.Location = new System.Drawing.Point(299, 193);
            this.lblOnlinesupport.Name = "lblOnlinesupport";
            this.lblOnlinesupport.Size = new System.Drawing.Size(140, 13);
            this.lblOnlinesupport.TabIndex = 9;
            this.lblOnlinesupport.Text = "http://www.vendor.example/support";
            // 
            // strOnlineSupport
            // 
            this.strOnlineSupport.AutoSize = true;
            this.strOnlineSupport.Location = new System.Drawing.Point(138, 193);
            this.strOnlineSupport.Name = "strOnlineSupport";
            this.strOnlineSupport.Size = new System.Drawing.Size(77, 13);
            this.strOnlineSupport.TabIndex = 8;
            this.strOnlineSupport.Text = "Online Support";
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.AutoSize = true;
            this.lblSerialNumber.Location = new System.Drawing.Point(299, 165);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new System.Drawing.Size(0, 13);
            this.lblSerialNumber.TabIndex = 7;
            // 
            // txtSerialNumber
            // 
            this.txtSerialNumber.AutoSize = true;
            this.txtSerialNumber.Location = new System.Drawing.Point(138, 165);
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.Size = new System.Drawing.Size(73, 13);
            this.txtSerialNumber.TabIndex = 6;
            this.txtSerialNumber.Text = "Serial Number";
            // 
            // lblProductNumber
            // 
            this.lblProductNumber.AutoSize = true;
            this.lblProductNumber.Location = new System.Drawing.Point(299, 132);
            this.lblProductNumber.Name = "lblProductNumber";
            this.lblProductNumber.Size = new System.Drawing.Size(0, 13);
            this.lblProductNumber.TabIndex = 5;
            // 
            // txtProductNumber
            // 
            this.txtProductNumber.AutoSize = true;
            this.txtProductNumber.Location = new System.Drawing.Point(138, 132);
            this.txtProductNumber.Name = "txtProductNumber";
            this.txtProductNumber.Size = new System.Drawing.Size(84, 13);
            this.txtProductNumber.TabIndex = 4;
            this.txtProductNumber.Text = "Product Number";
            // 
            // lblBioisNumber
            // 
            this.lblBioisNumber.AutoSize = true;
            this.lblBioisNumber.Location = new System.Drawing.Point(299, 103);
            this.lblBioisNumber.Name = "lblBioisNumber";
            this.lblBioisNumber.Size = new System.Drawing.Size(0, 13);
            this.lblBioisNumber.TabIndex = 3;
            // 
            // strBOISNumber
            // 
            this.strBOISNumber.AutoSize = true;
            this.strBOISNumber.Location = new System.Drawing.Point(138, 103);
            this.strBOISNumber.Name = "strBOISNumber";
            this.strBOISNumber.Size = new System.Drawing.Size(72, 13);
            this.strBOISNumber.TabIndex = 2;
            this.strBOISNumber.Text = "BOIS Number";
            // 
            // lblSoftwareUpdate
            // 
            this.lblSoftwareUpdate.AutoSize = true;
            this.lblSoftwareUpdate.Location = new System.Drawing.Point(299, 70);
            this.lblSoftwareUpdate.Name = "lblSoftwareUpdate";
            this.lblSoftwareUpdate.Size = new System.Drawing.Size(0, 13);
            this.lblSoftwareUpdate.TabIndex = 1;
            // 
            // txtSoftwareVersion
            // 
            this.txtSoftwareVersion.AutoSize = true;
            this.txtSoftwareVersion.Location = new System.Drawing.Point(138, 70);
            this.txtSoftwareVersion.Name = "txtSoftwareVersion";
            this.txtSoftwareVersion.Size = new System.Drawing.Size(87, 13);
            this.txtSoftwareVersion.TabIndex = 0;
            this.txtSoftwareVersion.Text = "Software Version";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(383, 320);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 23);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDone
            // 
            this.btnDone.Location = new System.Drawing.Point(457, 320);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(64, 23);
            this.btnDone.TabIndex = 15;
            this.btnDone.Text = "Done";
            this.btnDone.UseVisualStyleBackColor = true;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // lblMCPHeading
            // 
            this.lblMCPHeading.AutoSize = true;
            this.lblMCPHeading.Font = new System.Drawing.Font("LuzSans-Heavy", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMCPHeading.Location = new System.Drawing.Point(164, 16);
            this.lblMCPHeading.Name = "lblMCPHeading";
            this.lblMCPHeading.Size = new System.Drawing.Size(144, 22);
            this.lblMCPHeading.TabIndex = 11;
            this.lblMCPHeading.Text = "Software Updates";
            // 
            // UpdateSoftwareSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 388);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.pictureBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "UpdateSoftwareSetting";
            this.Text = "UpdateSoftwareSetting";
            this.Load += new System.EventHandler(this.UpdateSoftwareSetting_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
