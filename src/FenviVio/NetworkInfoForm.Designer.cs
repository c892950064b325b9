namespace FenviVio
{
    partial class NetworkInfoForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelIPAddress;
        private System.Windows.Forms.Label labelSubnetMask;
        private System.Windows.Forms.Label labelGateway;
        private System.Windows.Forms.Label labelMacAddress;
        private System.Windows.Forms.GroupBox groupBoxNetworkInterface;
        private System.Windows.Forms.TextBox textBoxMacAddress;
        private System.Windows.Forms.TextBox textBoxGateway;
        private System.Windows.Forms.TextBox textBoxSubnetMask;
        private System.Windows.Forms.TextBox textBoxIPAddress;
        
        // Dante Info UI Components
        private System.Windows.Forms.GroupBox groupBoxDanteInterface;
        private System.Windows.Forms.TextBox textBoxDanteDefaultName;
        private System.Windows.Forms.TextBox textBoxDanteName;
        private System.Windows.Forms.Label labelDanteDefaultName;
        private System.Windows.Forms.Label labelDanteName;
        private System.Windows.Forms.TextBox textBoxDanteMacAddress;
        private System.Windows.Forms.TextBox textBoxDanteGateway;
        private System.Windows.Forms.TextBox textBoxDanteSubnetMask;
        private System.Windows.Forms.TextBox textBoxDanteIPAddress;
        private System.Windows.Forms.Label labelDanteIPAddress;
        private System.Windows.Forms.Label labelDanteMacAddress;
        private System.Windows.Forms.Label labelDanteSubnetMask;
        private System.Windows.Forms.Label labelDanteGateway;
        
        public string AssignedIP
        {
            get { return assignedIP; }
            set { assignedIP = value; }
        }
        
        public string AssignedSubnetMask
        {
            get { return assignedSubnetMask; }
            set { assignedSubnetMask = value; }
        }
        
        public string AssignedGateway
        {
            get { return assignedGateway; }
            set { assignedGateway = value; }
        }
        
        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }
        
        public string DanteAssignedIP
        {
            get { return danteAssignedIP; }
            set { danteAssignedIP = value; }
        }
        
        public string DanteAssignedSubnetMask
        {
            get { return danteAssignedSubnetMask; }
            set { danteAssignedSubnetMask = value; }
        }
        
        public string DanteAssignedGateway
        {
            get { return danteAssignedGateway; }
            set { danteAssignedGateway = value; }
        }
        
        public string DanteMacAddress
        {
            get { return danteMacAddress; }
            set { danteMacAddress = value; }
        }
        
        public string DanteName
        {
            get { return danteName; }
            set { danteName = value; }
        }
        
        public string DanteDefaultName
        {
            get { return danteDefaultName; }
            set { danteDefaultName = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelIPAddress = new System.Windows.Forms.Label();
            this.labelSubnetMask = new System.Windows.Forms.Label();
            this.labelGateway = new System.Windows.Forms.Label();
            this.labelMacAddress = new System.Windows.Forms.Label();
            this.groupBoxNetworkInterface = new System.Windows.Forms.GroupBox();
            this.textBoxMacAddress = new System.Windows.Forms.TextBox();
            this.textBoxGateway = new System.Windows.Forms.TextBox();
            this.textBoxSubnetMask = new System.Windows.Forms.TextBox();
            this.textBoxIPAddress = new System.Windows.Forms.TextBox();
            // Dante Info UI Components
            this.groupBoxDanteInterface = new System.Windows.Forms.GroupBox();
            this.textBoxDanteDefaultName = new System.Windows.Forms.TextBox();
            this.textBoxDanteName = new System.Windows.Forms.TextBox();
            this.labelDanteDefaultName = new System.Windows.Forms.Label();
            this.labelDanteName = new System.Windows.Forms.Label();
            this.textBoxDanteMacAddress = new System.Windows.Forms.TextBox();
            this.textBoxDanteGateway = new System.Windows.Forms.TextBox();
            this.textBoxDanteSubnetMask = new System.Windows.Forms.TextBox();
            this.textBoxDanteIPAddress = new System.Windows.Forms.TextBox();
            this.labelDanteIPAddress = new System.Windows.Forms.Label();
            this.labelDanteMacAddress = new System.Windows.Forms.Label();
            this.labelDanteSubnetMask = new System.Windows.Forms.Label();
            this.labelDanteGateway = new System.Windows.Forms.Label();
            this.groupBoxNetworkInterface.SuspendLayout();
            this.groupBoxDanteInterface.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelIPAddress
            // 
            this.labelIPAddress.AutoSize = true;
            this.labelIPAddress.Location = new System.Drawing.Point(21, 25);
            this.labelIPAddress.Name = "labelIPAddress";
            this.labelIPAddress.Size = new System.Drawing.Size(61, 13);
            this.labelIPAddress.TabIndex = 0;
            this.labelIPAddress.Text = "IP Address:";
            // 
            // labelSubnetMask
            // 
            this.labelSubnetMask.AutoSize = true;
            this.labelSubnetMask.Location = new System.Drawing.Point(21, 57);
            this.labelSubnetMask.Name = "labelSubnetMask";
            this.labelSubnetMask.Size = new System.Drawing.Size(73, 13);
            this.labelSubnetMask.TabIndex = 1;
            this.labelSubnetMask.Text = "Subnet Mask:";
            // 
            // labelGateway
            // 
            this.labelGateway.AutoSize = true;
            this.labelGateway.Location = new System.Drawing.Point(21, 89);
            this.labelGateway.Name = "labelGateway";
            this.labelGateway.Size = new System.Drawing.Size(52, 13);
            this.labelGateway.TabIndex = 2;
            this.labelGateway.Text = "Gateway:";
            // 
            // labelMacAddress
            // 
            this.labelMacAddress.AutoSize = true;
            this.labelMacAddress.Location = new System.Drawing.Point(21, 121);
            this.labelMacAddress.Name = "labelMacAddress";
            this.labelMacAddress.Size = new System.Drawing.Size(74, 13);
            this.labelMacAddress.TabIndex = 3;
            this.labelMacAddress.Text = "MAC Address:";
            // 
            // groupBoxNetworkInterface
            // 
            this.groupBoxNetworkInterface.Controls.Add(this.textBoxMacAddress);
            this.groupBoxNetworkInterface.Controls.Add(this.textBoxGateway);
            this.groupBoxNetworkInterface.Controls.Add(this.textBoxSubnetMask);
            this.groupBoxNetworkInterface.Controls.Add(this.textBoxIPAddress);
            this.groupBoxNetworkInterface.Controls.Add(this.labelIPAddress);
            this.groupBoxNetworkInterface.Controls.Add(this.labelMacAddress);
            this.groupBoxNetworkInterface.Controls.Add(this.labelSubnetMask);
            this.groupBoxNetworkInterface.Controls.Add(this.labelGateway);
            this.groupBoxNetworkInterface.Location = new System.Drawing.Point(5, 12);
            this.groupBoxNetworkInterface.Name = "groupBoxNetworkInterface";
            this.groupBoxNetworkInterface.Size = new System.Drawing.Size(230, 185);
            this.groupBoxNetworkInterface.TabIndex = 4;
            this.groupBoxNetworkInterface.TabStop = false;
            this.groupBoxNetworkInterface.Text = "Ethernet Interface";
            // 
            // textBoxMacAddress
            // 
            this.textBoxMacAddress.Location = new System.Drawing.Point(111, 118);
            this.textBoxMacAddress.Name = "textBoxMacAddress";
            this.textBoxMacAddress.ReadOnly = true;
            this.textBoxMacAddress.Size = new System.Drawing.Size(106, 20);
            this.textBoxMacAddress.TabIndex = 8;
            // 
            // textBoxGateway
            // 
            this.textBoxGateway.Location = new System.Drawing.Point(111, 86);
            this.textBoxGateway.Name = "textBoxGateway";
            this.textBoxGateway.ReadOnly = true;
            this.textBoxGateway.Size = new System.Drawing.Size(106, 20);
            this.textBoxGateway.TabIndex = 7;
            // 
            // textBoxSubnetMask
            // 
            this.textBoxSubnetMask.Location = new System.Drawing.Point(111, 54);
            this.textBoxSubnetMask.Name = "textBoxSubnetMask";
            this.textBoxSubnetMask.ReadOnly = true;
            this.textBoxSubnetMask.Size = new System.Drawing.Size(106, 20);
            this.textBoxSubnetMask.TabIndex = 6;
            // 
            // textBoxIPAddress
            // 
            this.textBoxIPAddress.Location = new System.Drawing.Point(111, 22);
            this.textBoxIPAddress.Name = "textBoxIPAddress";
            this.textBoxIPAddress.ReadOnly = true;
            this.textBoxIPAddress.Size = new System.Drawing.Size(106, 20);
            this.textBoxIPAddress.TabIndex = 5;
            // 
            // groupBoxDanteInterface
            // 
            this.groupBoxDanteInterface.Controls.Add(this.textBoxDanteDefaultName);
            this.groupBoxDanteInterface.Controls.Add(this.textBoxDanteName);
            this.groupBoxDanteInterface.Controls.Add(this.labelDanteDefaultName);
            this.groupBoxDanteInterface.Controls.Add(this.labelDanteName);
            this.groupBoxDanteInterface.Controls.Add(this.textBoxDanteMacAddress);
            this.groupBoxDanteInterface.Controls.Add(this.textBoxDanteGateway);
            this.groupBoxDanteInterface.Controls.Add(this.textBoxDanteSubnetMask);
            this.groupBoxDanteInterface.Controls.Add(this.textBoxDanteIPAddress);
            this.groupBoxDanteInterface.Controls.Add(this.labelDanteIPAddress);
            this.groupBoxDanteInterface.Controls.Add(this.labelDanteMacAddress);
            this.groupBoxDanteInterface.Controls.Add(this.labelDanteSubnetMask);
            this.groupBoxDanteInterface.Controls.Add(this.labelDanteGateway);
            this.groupBoxDanteInterface.Location = new System.Drawing.Point(241, 12);
            this.groupBoxDanteInterface.Name = "groupBoxDanteInterface";
            this.groupBoxDanteInterface.Size = new System.Drawing.Size(230, 215);
            this.groupBoxDanteInterface.TabIndex = 9;
            this.groupBoxDanteInterface.TabStop = false;
            this.groupBoxDanteInterface.Text = "Dante Interface";
            // 
            // textBoxDanteDefaultName
            // 
            this.textBoxDanteDefaultName.Location = new System.Drawing.Point(111, 182);
            this.textBoxDanteDefaultName.Name = "textBoxDanteDefaultName";
            this.textBoxDanteDefaultName.ReadOnly = true;
            this.textBoxDanteDefaultName.Size = new System.Drawing.Size(106, 20);
            this.textBoxDanteDefaultName.TabIndex = 12;
            // 
            // textBoxDanteName
            // 
            this.textBoxDanteName.Location = new System.Drawing.Point(111, 150);
            this.textBoxDanteName.Name = "textBoxDanteName";
            this.textBoxDanteName.ReadOnly = true;
            this.textBoxDanteName.Size = new System.Drawing.Size(106, 20);
            this.textBoxDanteName.TabIndex = 11;
            // 
            // labelDanteDefaultName
            // 
            this.labelDanteDefaultName.AutoSize = true;
            this.labelDanteDefaultName.Location = new System.Drawing.Point(21, 185);
            this.labelDanteDefaultName.Name = "labelDanteDefaultName";
            this.labelDanteDefaultName.Size = new System.Drawing.Size(75, 13);
            this.labelDanteDefaultName.TabIndex = 10;
            this.labelDanteDefaultName.Text = "Default Name:";
            // 
            // labelDanteName
            // 
            this.labelDanteName.AutoSize = true;
            this.labelDanteName.Location = new System.Drawing.Point(21, 153);
            this.labelDanteName.Name = "labelDanteName";
            this.labelDanteName.Size = new System.Drawing.Size(38, 13);
            this.labelDanteName.TabIndex = 9;
            this.labelDanteName.Text = "Name:";
            // 
            // textBoxDanteMacAddress
            // 
            this.textBoxDanteMacAddress.Location = new System.Drawing.Point(111, 118);
            this.textBoxDanteMacAddress.Name = "textBoxDanteMacAddress";
            this.textBoxDanteMacAddress.ReadOnly = true;
            this.textBoxDanteMacAddress.Size = new System.Drawing.Size(106, 20);
            this.textBoxDanteMacAddress.TabIndex = 8;
            // 
            // textBoxDanteGateway
            // 
            this.textBoxDanteGateway.Location = new System.Drawing.Point(111, 86);
            this.textBoxDanteGateway.Name = "textBoxDanteGateway";
            this.textBoxDanteGateway.ReadOnly = true;
            this.textBoxDanteGateway.Size = new System.Drawing.Size(106, 20);
            this.textBoxDanteGateway.TabIndex = 7;
            // 
            // textBoxDanteSubnetMask
            // 
            this.textBoxDanteSubnetMask.Location = new System.Drawing.Point(111, 54);
            this.textBoxDanteSubnetMask.Name = "textBoxDanteSubnetMask";
            this.textBoxDanteSubnetMask.ReadOnly = true;
            this.textBoxDanteSubnetMask.Size = new System.Drawing.Size(106, 20);
            this.textBoxDanteSubnetMask.TabIndex = 6;
            // 
            // textBoxDanteIPAddress
            // 
            this.textBoxDanteIPAddress.Location = new System.Drawing.Point(111, 22);
            this.textBoxDanteIPAddress.Name = "textBoxDanteIPAddress";
            this.textBoxDanteIPAddress.ReadOnly = true;
            this.textBoxDanteIPAddress.Size = new System.Drawing.Size(106, 20);
            this.textBoxDanteIPAddress.TabIndex = 5;
            // 
            // labelDanteIPAddress
            // 
            this.labelDanteIPAddress.AutoSize = true;
            this.labelDanteIPAddress.Location = new System.Drawing.Point(21, 25);
            this.labelDanteIPAddress.Name = "labelDanteIPAddress";
            this.labelDanteIPAddress.Size = new System.Drawing.Size(61, 13);
            this.labelDanteIPAddress.TabIndex = 0;
            this.labelDanteIPAddress.Text = "IP Address:";
            // 
            // labelDanteMacAddress
            // 
            this.labelDanteMacAddress.AutoSize = true;
            this.labelDanteMacAddress.Location = new System.Drawing.Point(21, 121);
            this.labelDanteMacAddress.Name = "labelDanteMacAddress";
            this.labelDanteMacAddress.Size = new System.Drawing.Size(74, 13);
            this.labelDanteMacAddress.TabIndex = 3;
            this.labelDanteMacAddress.Text = "MAC Address:";
            // 
            // labelDanteSubnetMask
            // 
            this.labelDanteSubnetMask.AutoSize = true;
            this.labelDanteSubnetMask.Location = new System.Drawing.Point(21, 57);
            this.labelDanteSubnetMask.Name = "labelDanteSubnetMask";
            this.labelDanteSubnetMask.Size = new System.Drawing.Size(73, 13);
            this.labelDanteSubnetMask.TabIndex = 1;
            this.labelDanteSubnetMask.Text = "Subnet Mask:";
            // 
            // labelDanteGateway
            // 
            this.labelDanteGateway.AutoSize = true;
            this.labelDanteGateway.Location = new System.Drawing.Point(21, 89);
            this.labelDanteGateway.Name = "labelDanteGateway";
            this.labelDanteGateway.Size = new System.Drawing.Size(52, 13);
            this.labelDanteGateway.TabIndex = 2;
            this.labelDanteGateway.Text = "Gateway:";
            // 
            // NetworkInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 261);
            this.Controls.Add(this.groupBoxDanteInterface);
            this.Controls.Add(this.groupBoxNetworkInterface);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkInfoForm";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Network Information";
            this.Load += new System.EventHandler(this.NetworkInfoForm_Load);
            this.groupBoxNetworkInterface.ResumeLayout(false);
            this.groupBoxNetworkInterface.PerformLayout();
            this.groupBoxDanteInterface.ResumeLayout(false);
            this.groupBoxDanteInterface.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
