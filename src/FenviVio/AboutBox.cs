/*
 * Shows the program title and version above four firmware version strings, each "N/A" until the
 * owner sets it through its write-only property. The text is rebuilt every time the box becomes
 * visible, so values set after construction still show.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviVio
{
    /// <summary>
    /// Shows the program's name and the firmware versions read from the amplifier.
    /// </summary>
    public class AboutBox : Form
    {
        private string bootloaderVersion = "N/A";
        private string mainCPUVersion = "N/A";
        private string dsp1Version = "N/A";
        private string dsp2Version = "N/A";

        internal string BootloaderVersion { set { bootloaderVersion = value; } }
        internal string MainCPUVersion { set { mainCPUVersion = value; } }
        internal string DSP1Version { set { dsp1Version = value; } }
        internal string DSP2Version { set { dsp2Version = value; } }

        private Label lblProduct;
        private Label lblVersions;
        private Button btnOK;

        public AboutBox()
        {
            InitializeComponent();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                // The DSP rows get a second tab because their labels are shorter than the others.
                lblVersions.Text = String.Format("Bootloader:\t{0}\r\nMain CPU:\t{1}\r\nDSP 1:\t\t{2}\r\nDSP 2:\t\t{3}",
                                                 bootloaderVersion, mainCPUVersion, dsp1Version, dsp2Version);
            }
            base.OnVisibleChanged(e);
        }

        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.lblVersions = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Font = new Font("Arial", 12F, FontStyle.Bold);
            this.lblProduct.Location = new Point(12, 12);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new Size(260, 24);
            this.lblProduct.Text = MainForm.APP_TITLEBAR_TEXT + " " + Application.ProductVersion;
            // 
            // lblVersions
            // 
            this.lblVersions.Location = new Point(12, 44);
            this.lblVersions.Name = "lblVersions";
            this.lblVersions.Size = new Size(260, 72);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(197, 124);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(284, 159);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersions);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
    }
}
