/*
 * A property grid fills the window above a right-to-left button row, so Cancel, added first, sits
 * at the right edge with OK to its left. The Manual start position leaves placing the window to
 * the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviVio
{
    /// <summary>
    /// Edits the properties of the object given to propertyGrid.SelectedObject; the caller copies the
    /// values back when the dialog ends with OK.
    /// </summary>
    public class ControlPropertiesForm : Form
    {
        internal PropertyGrid propertyGrid;
        private Button btnOK;
        private Button btnCancel;
        private FlowLayoutPanel pnlButtons;

        public ControlPropertiesForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.propertyGrid = new PropertyGrid();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = DockStyle.Fill;
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Height = 36;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new Padding(4);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // ControlPropertiesForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(294, 320);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "ControlPropertiesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
