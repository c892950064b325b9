/*
 * The single text box gets its MaxLength in the constructor, after the designer code has created
 * it. OK and Cancel close the dialog through their DialogResult values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenviVio
{
    /// <summary>
    /// Asks for a name of at most maxLength characters.
    /// </summary>
    public class NameEntryForm : Form
    {
        internal TextBox textBox;
        private Button btnOK;
        private Button btnCancel;

        public NameEntryForm(int maxLength)
        {
            InitializeComponent();
            textBox.MaxLength = maxLength;
        }

        private void InitializeComponent()
        {
            this.textBox = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Location = new Point(12, 12);
            this.textBox.Name = "textBox";
            this.textBox.Size = new Size(236, 20);
            this.textBox.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(92, 42);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(173, 42);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // NameEntryForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(260, 77);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "NameEntryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
