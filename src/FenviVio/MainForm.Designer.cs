namespace FenviVio
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.tsbtAmp = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtSave = new System.Windows.Forms.ToolStripButton();
            this.tsbtOpen = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtSettins = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsZeroInputKnobs = new System.Windows.Forms.ToolStripMenuItem();
            this.tsZeroInputFaders = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsZeroOutputFaders = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsZeroAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtCalibrate = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtLoopTest = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtZoomAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbV1 = new System.Windows.Forms.ToolStripButton();
            this.tsbV2 = new System.Windows.Forms.ToolStripButton();
            this.tsbV3 = new System.Windows.Forms.ToolStripButton();
            this.tsbV4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtNetworkInfo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbtInfo = new System.Windows.Forms.ToolStripButton();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.stsControlName = new System.Windows.Forms.ToolStripStatusLabel();
            this.stsControlValue = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.stsCommStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.stsTxMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.pbMain = new System.Windows.Forms.PictureBox();
            this.vuDemoTimer = new System.Windows.Forms.Timer(this.components);
            this.loopCurrentTimer = new System.Windows.Forms.Timer(this.components);
            this.ampStatusTimer = new System.Windows.Forms.Timer(this.components);
            this.tsMain.SuspendLayout();
            this.ssMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMain)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.AutoSize = false;
            this.tsMain.BackColor = System.Drawing.Color.Gainsboro;
            this.tsMain.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtAmp,
            this.toolStripSeparator9,
            this.tsbtSave,
            this.tsbtOpen,
            this.toolStripSeparator5,
            this.tsbtSettins,
            this.toolStripSeparator6,
            this.toolStripDropDownButton1,
            this.toolStripSeparator2,
            this.tsbtCalibrate,
            this.toolStripSeparator7,
            this.tsbtLoopTest,
            this.toolStripSeparator10,
            this.tsbtZoomAll,
            this.toolStripSeparator1,
            this.tsbV1,
            this.tsbV2,
            this.tsbV3,
            this.tsbV4,
            this.toolStripSeparator4,
            this.tsbtNetworkInfo,
            this.toolStripSeparator11,
            this.tsbtInfo});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1135, 38);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // tsbtAmp
            // 
            this.tsbtAmp.AutoSize = false;
            this.tsbtAmp.BackColor = System.Drawing.Color.Gainsboro;
            this.tsbtAmp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtAmp.Image = ((System.Drawing.Image)(resources.GetObject("tsbtAmp.Image")));
            this.tsbtAmp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtAmp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtAmp.Margin = new System.Windows.Forms.Padding(0);
            this.tsbtAmp.Name = "tsbtAmp";
            this.tsbtAmp.Size = new System.Drawing.Size(68, 36);
            this.tsbtAmp.Tag = "3";
            this.tsbtAmp.Text = "V4";
            this.tsbtAmp.ToolTipText = "View 4";
            this.tsbtAmp.Click += new System.EventHandler(this.tsbtAmp_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtSave
            // 
            this.tsbtSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtSave.Image = ((System.Drawing.Image)(resources.GetObject("tsbtSave.Image")));
            this.tsbtSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtSave.Name = "tsbtSave";
            this.tsbtSave.Size = new System.Drawing.Size(36, 35);
            this.tsbtSave.Text = "toolStripButton1";
            this.tsbtSave.ToolTipText = "Save Configuration to File";
            this.tsbtSave.Click += new System.EventHandler(this.tsbtSave_Click);
            // 
            // tsbtOpen
            // 
            this.tsbtOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsbtOpen.Image")));
            this.tsbtOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtOpen.Name = "tsbtOpen";
            this.tsbtOpen.Size = new System.Drawing.Size(36, 35);
            this.tsbtOpen.Text = "toolStripButton2";
            this.tsbtOpen.ToolTipText = "Load Configuration from File";
            this.tsbtOpen.Click += new System.EventHandler(this.tsbtOpen_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtSettins
            // 
            this.tsbtSettins.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtSettins.Image = ((System.Drawing.Image)(resources.GetObject("tsbtSettins.Image")));
            this.tsbtSettins.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtSettins.Name = "tsbtSettins";
            this.tsbtSettins.Size = new System.Drawing.Size(36, 35);
            this.tsbtSettins.Text = "toolStripButton3";
            this.tsbtSettins.ToolTipText = "Settings";
            this.tsbtSettins.Click += new System.EventHandler(this.tsbtSettings_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 38);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsZeroInputKnobs,
            this.tsZeroInputFaders,
            this.toolStripSeparator3,
            this.tsZeroOutputFaders,
            this.toolStripSeparator8,
            this.tsZeroAll});
            this.toolStripDropDownButton1.Font = new System.Drawing.Font("Segoe UI", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(54, 35);
            this.toolStripDropDownButton1.Text = "Zero";
            this.toolStripDropDownButton1.ToolTipText = "Control Zeroing";
            // 
            // tsZeroInputKnobs
            // 
            this.tsZeroInputKnobs.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsZeroInputKnobs.Name = "tsZeroInputKnobs";
            this.tsZeroInputKnobs.Size = new System.Drawing.Size(214, 24);
            this.tsZeroInputKnobs.Text = "Zero Input Knobs";
            this.tsZeroInputKnobs.ToolTipText = "Zeros all input knobs";
            this.tsZeroInputKnobs.Click += new System.EventHandler(this.tsZeroInputKnobs_Click);
            // 
            // tsZeroInputFaders
            // 
            this.tsZeroInputFaders.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsZeroInputFaders.Name = "tsZeroInputFaders";
            this.tsZeroInputFaders.Size = new System.Drawing.Size(214, 24);
            this.tsZeroInputFaders.Text = "Zero Input Faders";
            this.tsZeroInputFaders.ToolTipText = "Zeros all input faders";
            this.tsZeroInputFaders.Click += new System.EventHandler(this.tsZeroInputFaders_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(211, 6);
            // 
            // tsZeroOutputFaders
            // 
            this.tsZeroOutputFaders.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsZeroOutputFaders.Name = "tsZeroOutputFaders";
            this.tsZeroOutputFaders.Size = new System.Drawing.Size(214, 24);
            this.tsZeroOutputFaders.Text = "Zero Output Faders";
            this.tsZeroOutputFaders.ToolTipText = "Zeros all output faders";
            this.tsZeroOutputFaders.Click += new System.EventHandler(this.tsZeroOutputFaders_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(211, 6);
            // 
            // tsZeroAll
            // 
            this.tsZeroAll.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsZeroAll.Name = "tsZeroAll";
            this.tsZeroAll.Size = new System.Drawing.Size(214, 24);
            this.tsZeroAll.Text = "Zero ALL";
            this.tsZeroAll.ToolTipText = "Zeros everything ( Dun dun DUNNNNN )";
            this.tsZeroAll.Click += new System.EventHandler(this.tsZeroAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtCalibrate
            // 
            this.tsbtCalibrate.AutoSize = false;
            this.tsbtCalibrate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbtCalibrate.Font = new System.Drawing.Font("Segoe UI", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
            this.tsbtCalibrate.Image = ((System.Drawing.Image)(resources.GetObject("tsbtCalibrate.Image")));
            this.tsbtCalibrate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtCalibrate.Name = "tsbtCalibrate";
            this.tsbtCalibrate.Size = new System.Drawing.Size(54, 35);
            this.tsbtCalibrate.Text = "Cal";
            this.tsbtCalibrate.ToolTipText = "Calibrate";
            this.tsbtCalibrate.Click += new System.EventHandler(this.tsbtCalibrate_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtLoopTest
            // 
            this.tsbtLoopTest.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtLoopTest.Image = ((System.Drawing.Image)(resources.GetObject("tsbtLoopTest.Image")));
            this.tsbtLoopTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtLoopTest.Name = "tsbtLoopTest";
            this.tsbtLoopTest.Size = new System.Drawing.Size(36, 35);
            this.tsbtLoopTest.Text = "toolStripButton1";
            this.tsbtLoopTest.ToolTipText = "Loop Test";
            this.tsbtLoopTest.Click += new System.EventHandler(this.tsbtLoopTest_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtZoomAll
            // 
            this.tsbtZoomAll.AutoSize = false;
            this.tsbtZoomAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtZoomAll.Image = ((System.Drawing.Image)(resources.GetObject("tsbtZoomAll.Image")));
            this.tsbtZoomAll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtZoomAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtZoomAll.Margin = new System.Windows.Forms.Padding(0);
            this.tsbtZoomAll.Name = "tsbtZoomAll";
            this.tsbtZoomAll.Size = new System.Drawing.Size(68, 36);
            this.tsbtZoomAll.Text = " Zoom All ";
            this.tsbtZoomAll.Click += new System.EventHandler(this.ZoomAllClickHandler);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbV1
            // 
            this.tsbV1.AutoSize = false;
            this.tsbV1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbV1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsbV1.Image = ((System.Drawing.Image)(resources.GetObject("tsbV1.Image")));
            this.tsbV1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbV1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbV1.Margin = new System.Windows.Forms.Padding(0);
            this.tsbV1.Name = "tsbV1";
            this.tsbV1.Size = new System.Drawing.Size(36, 35);
            this.tsbV1.Tag = "0";
            this.tsbV1.Text = "V1";
            this.tsbV1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.tsbV1.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.tsbV1.ToolTipText = "View 1";
            this.tsbV1.Click += new System.EventHandler(this.ViewSelectHandler);
            // 
            // tsbV2
            // 
            this.tsbV2.AutoSize = false;
            this.tsbV2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbV2.Image = ((System.Drawing.Image)(resources.GetObject("tsbV2.Image")));
            this.tsbV2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbV2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbV2.Margin = new System.Windows.Forms.Padding(0);
            this.tsbV2.Name = "tsbV2";
            this.tsbV2.Size = new System.Drawing.Size(36, 35);
            this.tsbV2.Tag = "1";
            this.tsbV2.Text = "V2";
            this.tsbV2.ToolTipText = "View 2";
            this.tsbV2.Click += new System.EventHandler(this.ViewSelectHandler);
            // 
            // tsbV3
            // 
            this.tsbV3.AutoSize = false;
            this.tsbV3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbV3.Image = ((System.Drawing.Image)(resources.GetObject("tsbV3.Image")));
            this.tsbV3.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbV3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbV3.Margin = new System.Windows.Forms.Padding(0);
            this.tsbV3.Name = "tsbV3";
            this.tsbV3.Size = new System.Drawing.Size(36, 35);
            this.tsbV3.Tag = "2";
            this.tsbV3.Text = "V3";
            this.tsbV3.ToolTipText = "View 3";
            this.tsbV3.Click += new System.EventHandler(this.ViewSelectHandler);
            // 
            // tsbV4
            // 
            this.tsbV4.AutoSize = false;
            this.tsbV4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbV4.Image = ((System.Drawing.Image)(resources.GetObject("tsbV4.Image")));
            this.tsbV4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbV4.Margin = new System.Windows.Forms.Padding(0);
            this.tsbV4.Name = "tsbV4";
            this.tsbV4.Size = new System.Drawing.Size(36, 35);
            this.tsbV4.Tag = "3";
            this.tsbV4.Text = "V4";
            this.tsbV4.ToolTipText = "View 4";
            this.tsbV4.Click += new System.EventHandler(this.ViewSelectHandler);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtNetworkInfo
            // 
            this.tsbtNetworkInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtNetworkInfo.Image = ((System.Drawing.Image)(resources.GetObject("tsbtNetworkInfo.Image")));
            this.tsbtNetworkInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtNetworkInfo.Name = "tsbtNetworkInfo";
            this.tsbtNetworkInfo.Size = new System.Drawing.Size(36, 35);
            this.tsbtNetworkInfo.Text = "Network Information";
            this.tsbtNetworkInfo.Click += new System.EventHandler(this.tsbtNetworkInfo_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(6, 38);
            // 
            // tsbtInfo
            // 
            this.tsbtInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtInfo.Image = ((System.Drawing.Image)(resources.GetObject("tsbtInfo.Image")));
            this.tsbtInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtInfo.Name = "tsbtInfo";
            this.tsbtInfo.Size = new System.Drawing.Size(36, 35);
            this.tsbtInfo.Text = "Information";
            this.tsbtInfo.Click += new System.EventHandler(this.tsbtInfo_Click);
            // 
            // ssMain
            // 
            this.ssMain.BackColor = System.Drawing.Color.Gainsboro;
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stsControlName,
            this.stsControlValue,
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2,
            this.stsCommStatus,
            this.stsTxMessage});
            this.ssMain.Location = new System.Drawing.Point(0, 729);
            this.ssMain.Name = "ssMain";
            this.ssMain.Size = new System.Drawing.Size(1135, 24);
            this.ssMain.TabIndex = 1;
            this.ssMain.Text = "statusStrip1";
            // 
            // stsControlName
            // 
            this.stsControlName.AutoSize = false;
            this.stsControlName.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.stsControlName.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.stsControlName.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.stsControlName.Name = "stsControlName";
            this.stsControlName.Size = new System.Drawing.Size(150, 19);
            this.stsControlName.Text = "toolStripStatusLabel1";
            this.stsControlName.ToolTipText = "Control Name";
            // 
            // stsControlValue
            // 
            this.stsControlValue.AutoSize = false;
            this.stsControlValue.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.stsControlValue.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.stsControlValue.Name = "stsControlValue";
            this.stsControlValue.Size = new System.Drawing.Size(50, 19);
            this.stsControlValue.Text = "toolStripStatusLabel1";
            this.stsControlValue.ToolTipText = "Control Value";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 19);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(615, 19);
            this.toolStripStatusLabel2.Spring = true;
            // 
            // stsCommStatus
            // 
            this.stsCommStatus.AutoSize = false;
            this.stsCommStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.stsCommStatus.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.stsCommStatus.Name = "stsCommStatus";
            this.stsCommStatus.Size = new System.Drawing.Size(130, 19);
            this.stsCommStatus.Text = "...";
            this.stsCommStatus.ToolTipText = "Comm Port Status";
            // 
            // stsTxMessage
            // 
            this.stsTxMessage.AutoSize = false;
            this.stsTxMessage.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.stsTxMessage.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.stsTxMessage.Name = "stsTxMessage";
            this.stsTxMessage.Size = new System.Drawing.Size(175, 19);
            this.stsTxMessage.Text = "...";
            this.stsTxMessage.ToolTipText = "Last Comm Tx Message";
            // 
            // pbMain
            // 
            this.pbMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbMain.Location = new System.Drawing.Point(0, 38);
            this.pbMain.Margin = new System.Windows.Forms.Padding(0);
            this.pbMain.Name = "pbMain";
            this.pbMain.Size = new System.Drawing.Size(1135, 691);
            this.pbMain.TabIndex = 2;
            this.pbMain.TabStop = false;
            this.pbMain.Paint += new System.Windows.Forms.PaintEventHandler(this.pbMain_Paint);
            this.pbMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pbMain_MouseDoubleClick);
            this.pbMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbMain_MouseDown);
            this.pbMain.MouseEnter += new System.EventHandler(this.pbMain_MouseEnter);
            this.pbMain.MouseLeave += new System.EventHandler(this.pbMain_MouseLeave);
            this.pbMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbMain_MouseMove);
            this.pbMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbMain_MouseUp);
            this.pbMain.Resize += new System.EventHandler(this.pbMain_Resize);
            // 
            // vuDemoTimer
            // 
            this.vuDemoTimer.Interval = 167;
            this.vuDemoTimer.Tick += new System.EventHandler(this.vuDemoTimer_Tick);
            // 
            // loopCurrentTimer
            // 
            this.loopCurrentTimer.Interval = 250;
            this.loopCurrentTimer.Tick += new System.EventHandler(this.loopCurrentTimer_Tick);
            // 
            // ampStatusTimer
            // 
            this.ampStatusTimer.Interval = 1000;
            this.ampStatusTimer.Tick += new System.EventHandler(this.ampStatusTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1135, 753);
            this.Controls.Add(this.pbMain);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.tsMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "FenviVio";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.StatusStrip ssMain;
        internal System.Windows.Forms.ToolStripStatusLabel stsControlName;
        internal System.Windows.Forms.ToolStripStatusLabel stsControlValue;
        private System.Windows.Forms.ToolStripButton tsbtZoomAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem tsZeroInputKnobs;
        private System.Windows.Forms.ToolStripMenuItem tsZeroInputFaders;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem tsZeroOutputFaders;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbtSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton tsbtOpen;
        private System.Windows.Forms.ToolStripButton tsbtSettins;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem tsZeroAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        public System.Windows.Forms.PictureBox pbMain;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        internal System.Windows.Forms.ToolStripStatusLabel stsTxMessage;
        internal System.Windows.Forms.ToolStripStatusLabel stsCommStatus;
        internal System.Windows.Forms.Timer vuDemoTimer;
        internal System.Windows.Forms.ToolStripButton tsbV1;
        internal System.Windows.Forms.ToolStripButton tsbV2;
        internal System.Windows.Forms.ToolStripButton tsbV3;
        internal System.Windows.Forms.ToolStripButton tsbV4;
        internal System.Windows.Forms.ToolStripButton tsbtAmp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton tsbtInfo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbtCalibrate;
        private System.Windows.Forms.Timer loopCurrentTimer;
        private System.Windows.Forms.ToolStripButton tsbtLoopTest;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        internal System.Windows.Forms.Timer ampStatusTimer;
        private System.Windows.Forms.ToolStripButton tsbtNetworkInfo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
    }
}
