/*
 * Fills a two-column list once, in the constructor, from the status fields of the main window that
 * is passed in. Each flag row tests the status word against one mask of the interface, and the
 * temperatures and loop test codes are turned into text. Nothing is refreshed while the dialog is
 * open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviVio
{
    /// <summary>
    /// Shows what the main window holds of the amplifiers' status: the flags of the status word,
    /// the temperatures and the loop test results.
    /// </summary>
    public class AmpStatusForm : Form
    {
        private ListView lvStatus;
        private Button btnOK;

        public AmpStatusForm(MainForm parent)
        {
            InitializeComponent();

            // The status word is copied once, so every flag row comes from the same value.
            uint status = parent.ampLoopStatus;
            AddFlags("Amp 1", status, AmpInterface.statusAmp1Ready, AmpInterface.statusAmp1Enabled, AmpInterface.statusAmp1Clipping,
                     AmpInterface.statusAmp1Temp100, AmpInterface.statusAmp1Temp125, AmpInterface.statusAmp1Shutdown);
            AddFlags("Amp 2", status, AmpInterface.statusAmp2Ready, AmpInterface.statusAmp2Enabled, AmpInterface.statusAmp2Clipping,
                     AmpInterface.statusAmp2Temp100, AmpInterface.statusAmp2Temp125, AmpInterface.statusAmp2Shutdown);
            AddRow("Fan", (status & AmpInterface.statusFanOn) != 0 ? "On" : "Off");
            AddRow("Amp 1 Temperature", Convert.ToString(parent.amp1Temperature));
            AddRow("Amp 2 Temperature", Convert.ToString(parent.amp2Temperature));
            AddRow("Codec Temperature", Convert.ToString(parent.ampTemperature));
            // The raw result code is cast to the enum, so a code with no named member shows as its
            // number.
            AddRow("Loop A Test", ((eLoopTestResult)parent.ampLoopATestResult).ToString());
            AddRow("Loop B Test", ((eLoopTestResult)parent.ampLoopBTestResult).ToString());
        }

        /// <summary>
        /// Each row shows Yes when any bit of its mask is set in the status word.
        /// </summary>
        private void AddFlags(string amp, uint status, int ready, int enabled, int clipping, int temp100, int temp125, int shutdown)
        {
            AddRow(amp + " Ready", (status & ready) != 0 ? "Yes" : "No");
            AddRow(amp + " Enabled", (status & enabled) != 0 ? "Yes" : "No");
            AddRow(amp + " Clipping", (status & clipping) != 0 ? "Yes" : "No");
            AddRow(amp + " Temperature 100", (status & temp100) != 0 ? "Yes" : "No");
            AddRow(amp + " Temperature 125", (status & temp125) != 0 ? "Yes" : "No");
            AddRow(amp + " Shutdown", (status & shutdown) != 0 ? "Yes" : "No");
        }

        private void AddRow(string item, string value)
        {
            lvStatus.Items.Add(new ListViewItem(new string[] { item, value }));
        }

        private void InitializeComponent()
        {
            this.lvStatus = new ListView();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lvStatus
            // 
            this.lvStatus.Columns.Add("Item", 160);
            this.lvStatus.Columns.Add("Value", 100);
            this.lvStatus.FullRowSelect = true;
            this.lvStatus.Location = new Point(12, 12);
            this.lvStatus.Name = "lvStatus";
            this.lvStatus.Size = new Size(280, 340);
            this.lvStatus.TabIndex = 0;
            this.lvStatus.View = View.Details;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(217, 360);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // AmpStatusForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(304, 395);
            this.Controls.Add(this.lvStatus);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AmpStatusForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Amp Status";
            this.ResumeLayout(false);
        }
    }
}
