using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

using RWey.Utilities.Extensions;
using MixerControls;

namespace FenviVio {
    public partial class InputFxEditorForm {

        /// <summary>
        /// Must stay ascending because EqFreqFromDeviceValue binary-searches it. Entries are 20
        /// knob units apart, so knob 0..600 maps to index 0..30.
        /// </summary>
        private static readonly int[] eqFreq = new int[] { 20, 25, 32, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000, 12500, 16000, 20000 };

        private enum eMouseState {
            Idle,
            Pan,
            Adjust
        }

        // --------------------------------------------------------------------
        // Private data
        // --------------------------------------------------------------------
        private MainForm parent;
        private int currentFxIndex = 0;
        private eMouseState mouseState = eMouseState.Idle;
        /// <summary>
        /// Client position of the last mouse event; pan deltas are measured from it.
        /// </summary>
        private Point lastClientMouseLocation;

        /// <summary>
        /// Client = logical × pageScale + pageOffset; pbMain_Paint and LogicalToClient use this
        /// same mapping.
        /// </summary>
        private float pageScale = 1f;
        private PointF pageOffset;
        /// <summary>
        /// Union of the partition bounds in logical units. It stays empty until BuildMixerControls
        /// runs, and FitToCanvas does nothing while it is empty.
        /// </summary>
        private Rectangle boundary = Rectangle.Empty;

        // --------------------------------------------------------------------
        // Bitmap references
        // --------------------------------------------------------------------
        private Bitmap fxHiPassOffBmp;
        private Bitmap fxHiPassFreq1Bmp;
        private Bitmap fxHiPassFreq2Bmp;
        private Bitmap fxHiPassFreq3Bmp;
        private Bitmap fxHiPassFreq4Bmp;

        // --------------------------------------------------------------------
        // Constructor
        // --------------------------------------------------------------------
        public InputFxEditorForm(MainForm parent) {
            // ------------------------------
            // Generated code block
            // ------------------------------
            this.parent = parent;
            InitializeComponent();
            // The wheel goes to the focused control, which is why pbMain_MouseEnter gives pbMain
            // focus.
            pbMain.MouseWheel += new MouseEventHandler(pbMain_MouseWheel);
            // ------------------------------
            // Local code block
            // ------------------------------
            LoadBitmapResources();
            // Runs after LoadBitmapResources because the filter button takes those bitmaps.
            BuildMixerControls();         // build input FX controls
        }

        // --------------------------------------------------------------------
        // Private methods
        // --------------------------------------------------------------------
        private void LoadBitmapResources() {
            Assembly assembly = this.GetType().Assembly;
            // Each name must match an embedded resource exactly, prefix included.
            fxHiPassOffBmp = new Bitmap(assembly.GetManifestResourceStream("PLADL210.Resources.FxInHpFilterOff.bmp"));
            fxHiPassFreq1Bmp = new Bitmap(assembly.GetManifestResourceStream("PLADL210.Resources.FxInOutHpFilter31.bmp"));
            fxHiPassFreq2Bmp = new Bitmap(assembly.GetManifestResourceStream("PLADL210.Resources.FxInOutHpFilter62.bmp"));
            fxHiPassFreq3Bmp = new Bitmap(assembly.GetManifestResourceStream("PLADL210.Resources.FxInOutHpFilter125.bmp"));
            fxHiPassFreq4Bmp = new Bitmap(assembly.GetManifestResourceStream("PLADL210.Resources.FxInOutHpFilter500.bmp"));
        }

        // --------------------------------------------------------------------
        // Mixer controls
        // --------------------------------------------------------------------
        private void BuildMixerControls() {
            // Only non-public instance fields are scanned, so the knob fields must stay private.
            // EQ knobs are told apart by field name, so a rename that drops "eqFreq" or "eqGain"
            // loses their ranges and conversions.
            foreach (FieldInfo f in this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
                if (f.FieldType == typeof(RotoryKnob)) {
                    RotoryKnob rk = (RotoryKnob)f.GetValue(this);
                    if (f.Name.Contains("eqFreq")) {
                        rk.SetRange(0, (eqFreq.Length - 1) * 20);
                        rk.XlateToUserValue = EqFreqToUserValue;
                        rk.XlateFromUserValue = EqFreqFromUserValue;
                        // For example, knob 340 gives index 17, which is 1000 Hz.
                        rk.XlateToDeviceValue = (int ival) => { return eqFreq[ival / 20]; };
                        rk.XlateFromDeviceValue = EqFreqFromDeviceValue;
                    }
                    if (f.Name.Contains("eqGain")) {
                        // Internally 40 units per dB, shown in 0.5 dB steps of 20; the device
                        // value is in tenths of a dB. For example, 480 → "12.0" → 120, and -35 →
                        // "-0.5" → -5.
                        rk.SetRange(-480, 480);
                        rk.XlateToUserValue = (int ival) => { return ((ival / 20) / 2.0).ToString("0.0"); };
                        rk.XlateFromUserValue = EqGainFromUserValue;
                        // Goes through the shown string so the device gets the same 0.5 dB step
                        // the user sees. rk is declared inside the loop body, so each closure
                        // keeps its own knob.
                        rk.XlateToDeviceValue = (int ival) => { return ((int)(Convert.ToDouble(rk.XlateToUserValue(ival)) * 2)) * 5; };
                        rk.XlateFromDeviceValue = EqGainFromDeviceValue;
                    }
                    rk.AddImage(parent.inputKnobBmp);
                    rk.TickAdjustPen = parent.InputTickAdjustPen;
                    rk.TickIdlePen = parent.InputTickIdlePen;
                    rk.GraticulePen = parent.graticulePen;
                    rk.InternalValue = 0;
                    rk.AdjustType = ControlAdjustType.Vertical;
                    rk.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);
                    rk.ValueChangeEvent += new MixerControls.MixerControl.dValueChange(parent.ControlValueChanged);
                    rk.DoubleClickEvent += new MixerControls.MixerControl.dDoubleClick(parent.LaunchValueEntryForm);
                }
            }
            // update the item strings for the input FX controls
            eqFreqBaseKnob.Name = "Bass Freq";
            eqFreqBaseKnob.ItemString = "ieqfb";
            eqFreqMidKnob.Name = "Mid Freq";
            eqFreqMidKnob.ItemString = "ieqf1";
            eqFreqTrebleKnob.Name = "Treble Freq";
            eqFreqTrebleKnob.ItemString = "ieqft";
            eqGainBaseKnob.Name = "Bass Gain";
            eqGainBaseKnob.ItemString = "ieqb";
            eqGainMidKnob.Name = "Mid Gain";
            eqGainMidKnob.ItemString = "ieq1";
            eqGainTrebleKnob.Name = "Treble Gain";
            eqGainTrebleKnob.ItemString = "ieqt";

            compThresholdKnob.Name = "Threshold dBFS";
            compThresholdKnob.SetRange(0, 1000);
            compThresholdKnob.XlateToUserValue = parent.IntDbFsToUserValue;
            compThresholdKnob.XlateFromUserValue = parent.UserValueToIntDbFS;
            compThresholdKnob.XlateToDeviceValue = parent.IntDbFsDeviceValue;
            compThresholdKnob.XlateFromDeviceValue = parent.DeviceValueToDb;
            compThresholdKnob.ItemString = "icpthr1";
            compRatioKnob.Name = "Ratio";
            // Internal value is ratio × 100 and device value is ratio × 10: 250 → "2.5" → 25, and
            // back 25 → 250.
            compRatioKnob.SetRange(100, 1000);
            compRatioKnob.XlateToUserValue = (int ival) => { return (ival / 100.0).ToString("0.0"); };
            compRatioKnob.XlateFromUserValue = CompRatioFromUserValue;
            compRatioKnob.XlateToDeviceValue = (int ival) => { return (int)((Convert.ToDouble(compRatioKnob.XlateToUserValue(ival)) * 10)); };
            compRatioKnob.XlateFromDeviceValue = CompRatioFromDeviceValue;
            compRatioKnob.ItemString = "icprat1";
            compAttackKnob.Name = "Attack dB/mS";
            // Four internal units per device step, shown as 2 dB/ms per step: 1000 → "500" → 250,
            // and 4 → "2" → 1.
            compAttackKnob.SetRange(4, 1000);
            compAttackKnob.XlateToUserValue = (int ival) => { return ((ival / 4 * 2).ToString()); };
            compAttackKnob.XlateFromUserValue = CompAttackFromUserValue;
            compAttackKnob.XlateToDeviceValue = (int ival) => { return (ival / 4); };
            compAttackKnob.XlateFromDeviceValue = CompAttackFromDeviceValue;
            compAttackKnob.ItemString = "icpatt1";
            compReleaseKnob.Name = "Release dB/sec";
            // Five internal units per device step, shown in steps of 10 dB/sec: 1250 → "2500" →
            // 250, and 5 → "10" → 1.
            compReleaseKnob.SetRange(5, 1250);
            compReleaseKnob.XlateToUserValue = (int ival) => { return (((ival * 2 / 10) * 10).ToString()); };
            compReleaseKnob.XlateFromUserValue = CompReleaseFromUserValue;
            compReleaseKnob.XlateToDeviceValue = (int ival) => { return (ival / 5); };
            compReleaseKnob.XlateFromDeviceValue = CompReleaseFromDeviceValue;
            compReleaseKnob.ItemString = "icprel1";
            compMakeupKnob.Name = "Makeup dB";
            // Internally 20 units per dB, shown in 0.5 dB steps; the device value is in tenths of
            // a dB: 800 → "40.0" → 400, and 15 → "0.5" → 5.
            compMakeupKnob.SetRange(0, 800);
            compMakeupKnob.XlateToUserValue = (int ival) => { return ((ival / 10 / 2.0).ToString("0.0")); };
            compMakeupKnob.XlateFromUserValue = CompMakeupFromUserValue;
            compMakeupKnob.XlateToDeviceValue = (int ival) => { return ((ival / 10) * 5); };
            compMakeupKnob.XlateFromDeviceValue = CompMakeupFromDeviceValue;
            compMakeupKnob.ItemString = "icpmak1";
            // build input FX pushbuttons
            inputFilterButton.Name = "High-pass Filter";
            // Images and tiles are added in value order 0..4 to match SetRange(0, 4); value 0 is
            // Off.
            inputFilterButton.AddImage(fxHiPassOffBmp);
            inputFilterButton.AddImage(fxHiPassFreq1Bmp);
            inputFilterButton.AddImage(fxHiPassFreq2Bmp);
            inputFilterButton.AddImage(fxHiPassFreq3Bmp);
            inputFilterButton.AddImage(fxHiPassFreq4Bmp);
            inputFilterButton.AddTile("Off");
            inputFilterButton.AddTile("31 Hz");
            inputFilterButton.AddTile("62 Hz");
            inputFilterButton.AddTile("125 Hz");
            inputFilterButton.AddTile("500 Hz");
            inputFilterButton.ItemString = "ihpf";
            inputFilterButton.InternalValue = 0;
            inputFilterButton.SetRange(0, 4);
            inputFilterButton.AdjustType = ControlAdjustType.Toggle;
            inputFilterButton.ValueChangeEvent += new MixerControls.MixerControl.dValueChange(parent.ControlValueChanged);

            // set up partition
            partition.BgColor = parent.matrixBgBrush;
            partition.Location = new Point(0, 0);
            partition.Size = new Size(1340, 1240);
            // rotory knobs
            int y = 320;
            partition.AddControl(eqFreqBaseKnob, 380, y);
            partition.AddControl(eqFreqMidKnob, 580, y);
            partition.AddControl(eqFreqTrebleKnob, 780, y);
            y += 200;
            partition.AddControl(eqGainBaseKnob, 380, y);
            partition.AddControl(eqGainMidKnob, 580, y);
            partition.AddControl(eqGainTrebleKnob, 780, y);
            y += 200;
            partition.CompressorSepY = y + 100;
            y += 390;
            int knobSpace = 185;
            partition.AddControl(compThresholdKnob, 140 + 0 * knobSpace, y);
            partition.AddControl(compRatioKnob, 140 + 1 * knobSpace, y);
            partition.AddControl(compAttackKnob, 140 + 2 * knobSpace, y);
            partition.AddControl(compReleaseKnob, 140 + 3 * knobSpace, y);
            partition.AddControl(compMakeupKnob, 140 + 4 * knobSpace, y);
            // other stuff
            partition.AddControl(inputFilterButton, 1160, 240);
            partition.RightColumnX = 1000;
            partition.CompKnobSpacing = knobSpace;
            // show the controls
            partition.Visible = true;
            partition.RenderRequestEvent += new CanvasPartition.dRenderRequest(parent.RenderRequest);
            // FitToCanvas sizes the view from this union.
            boundary = Rectangle.Union(boundary, partition.Boundary);
        }

        // --------------------------------------------------------------------
        // Overrides
        // --------------------------------------------------------------------
        private void InputFxEditorForm_Load(object sender, EventArgs e) {
            // Paste is offered only while the copy buffer holds input FX values.
            cmiPaste.Enabled = (parent.fxCopyBuffType == MainForm.eFxCopyBuffType.Input);

            FitToCanvas();
        }

        internal bool Displayed(int Index) {
            bool displayed = false;
            // Reads form state on the UI thread. Before the handle exists Invoke cannot run, so
            // the state is read directly.
            if (this.InvokeRequired && this.IsHandleCreated) {
                this.Invoke(new MethodInvoker(() => { displayed = Displayed(Index); }));
            } else {
                if (this.Visible && Index == currentFxIndex) displayed = true;
            }
            return (displayed);
        }

        /// <summary>
        /// A MixerControl sender selects the channel by its Index and retags every control with it.
        /// Any other sender loads from parent.fxCopyBuffer, and fxCtrlVals may then be null.
        /// </summary>
        internal void LoadControlValues(object sender, AmpState.FxControlValues[] fxCtrlVals) {
            AmpState.FxControlValues fxCtrlSelect = null;
            if (sender is MixerControls.MixerControl) {
                MixerControls.MixerControl ctrl = sender as MixerControls.MixerControl;
                currentFxIndex = ctrl.Index;
                foreach (FieldInfo f in this.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
                    // Only direct subclasses of MixerControl match this test.
                    if (f.FieldType.BaseType == typeof(MixerControls.MixerControl)) {
                        MixerControls.MixerControl control = (MixerControls.MixerControl)f.GetValue(this);
                        control.Index = currentFxIndex;
                    }
                }
                fxCtrlSelect = fxCtrlVals[ctrl.Index];
            } else {
                // from elsewhere; either the FX copy/paste bufffer or some kind of wizardry
                fxCtrlSelect = parent.fxCopyBuffer;
            }
            // This is a counter, not a flag, so nested loads stay suppressed until the outermost
            // one ends; it must balance with the decrement below.
            MainForm.suppressOutgoingCommMessages++;
            // AmpState values to form controls
            eqFreqBaseKnob.InternalValue = fxCtrlSelect.eqFreqBase;
            eqFreqMidKnob.InternalValue = fxCtrlSelect.eqFreqMid1;
            eqFreqTrebleKnob.InternalValue = fxCtrlSelect.eqFreqTreble;
            eqGainBaseKnob.InternalValue = fxCtrlSelect.eqGainBase;
            eqGainMidKnob.InternalValue = fxCtrlSelect.eqGainMid1;
            eqGainTrebleKnob.InternalValue = fxCtrlSelect.eqGainTreble;
            compThresholdKnob.InternalValue = fxCtrlSelect.compThreshold;
            compRatioKnob.InternalValue = fxCtrlSelect.compRatio;
            compAttackKnob.InternalValue = fxCtrlSelect.compAttack;
            compReleaseKnob.InternalValue = fxCtrlSelect.compRelease;
            compMakeupKnob.InternalValue = fxCtrlSelect.compMakeup;
            inputFilterButton.InternalValue = fxCtrlSelect.inHpFilter;

            MainForm.suppressOutgoingCommMessages--;
        }

        /// <summary>
        /// Same sender rule as LoadControlValues, except that the controls' Index is left
        /// unchanged.
        /// </summary>
        internal void SaveControlValues(object sender, AmpState.FxControlValues[] fxCtrlVals) {
            AmpState.FxControlValues fxCtrlSelect = null;
            if (sender is MixerControls.MixerControl) {
                fxCtrlSelect = fxCtrlVals[((MixerControls.MixerControl)sender).Index];
            } else {
                // from elsewhere; either the FX copy/paste bufffer or some kind of wizardry
                fxCtrlSelect = parent.fxCopyBuffer;
            }
            // form control states to AmpState values
            fxCtrlSelect.eqFreqBase = eqFreqBaseKnob.InternalValue;
            fxCtrlSelect.eqFreqMid1 = eqFreqMidKnob.InternalValue;
            fxCtrlSelect.eqFreqTreble = eqFreqTrebleKnob.InternalValue;
            fxCtrlSelect.eqGainBase = eqGainBaseKnob.InternalValue;
            fxCtrlSelect.eqGainMid1 = eqGainMidKnob.InternalValue;
            fxCtrlSelect.eqGainTreble = eqGainTrebleKnob.InternalValue;
            fxCtrlSelect.compThreshold = compThresholdKnob.InternalValue;
            fxCtrlSelect.compRatio = compRatioKnob.InternalValue;
            fxCtrlSelect.compAttack = compAttackKnob.InternalValue;
            fxCtrlSelect.compRelease = compReleaseKnob.InternalValue;
            fxCtrlSelect.compMakeup = compMakeupKnob.InternalValue;
            fxCtrlSelect.inHpFilter = inputFilterButton.InternalValue;
        }

        private void pbMain_Paint(object sender, PaintEventArgs pe) {
            // Translate followed by a prepended Scale scales points first and then offsets them,
            // the same mapping as LogicalToClient.
            gdiMatrix.Reset();
            gdiMatrix.Translate(pageOffset.X, pageOffset.Y);
            gdiMatrix.Scale(pageScale, pageScale);
            pe.Graphics.Transform = gdiMatrix;
            pe.Graphics.SmoothingMode = parent.appState.GraphicsQuality;

            // Only the invalidated area is rendered, in logical units. The background pass goes
            // first so the overlay draws over it.
            Rectangle clRect = ClientToLogical(pe.ClipRectangle);
            partition.Render(pe.Graphics, clRect, (int)ePass.Background);
            partition.Render(pe.Graphics, clRect, (int)ePass.Overlay);
        }

        private void InputFxEditorForm_VisibleChanged(object sender, EventArgs e) {
            if (!this.Visible) return;
            pbMain.Invalidate();
        }

        private void pbMain_Resize(object sender, EventArgs e) {
            FitToCanvas();
            pbMain.Invalidate();
        }

        private void pbMain_MouseEnter(object sender, EventArgs e) {
            if (!pbMain.Focused) {
                pbMain.Focus();
            }
            lastClientMouseLocation = this.PointToClient(Control.MousePosition);
        }

        private void pbMain_MouseLeave(object sender, EventArgs e) {
            // inject a mouse up event
            Point logical = ClientToLogical(lastClientMouseLocation);
            MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, 1, logical.X, logical.Y, 0);
            partition.OnMouseUp(logical, mea);
        }

        private void pbMain_MouseWheel(object sender, MouseEventArgs e) {
            // Taken before the scale changes so the point under the cursor stays put. At scale 1,
            // offset 0 and cursor (200,100), one plain step down gives scale 0.875 and offset (25,
            // 12.5).
            Point p = ClientToLogical(e.Location);
            // Only a plain or Ctrl wheel zooms; other modifiers leave the view as it is. Plain
            // steps are 1/8 and Ctrl steps 1/16.
            if (Control.ModifierKeys == Keys.None || (Control.ModifierKeys == Keys.Control)) {
                if (e.Delta < 0) {
                    // The bounds are checked before stepping, so the scale can end one step past
                    // 0.1 or 2.0.
                    if (pageScale > 0.1f)
                        pageScale *= (Control.ModifierKeys == Keys.Control) ? (15.0f / 16.0f) : (7.0f / 8.0f);
                } else {
                    if (pageScale < 2.0)
                        pageScale /= (Control.ModifierKeys == Keys.Control) ? (15.0f / 16.0f) : (7.0f / 8.0f);
                }
                // Only plain steps snap to 1, so Ctrl's finer steps can leave it.
                if (Control.ModifierKeys != Keys.Control && pageScale >= 0.92f && pageScale <= 1.08f) pageScale = 1.0f;
                pageOffset = PageOffsetFromCL(e.Location, p);
                pbMain.Invalidate();
            }
        }

        private void pbMain_MouseDown(object sender, MouseEventArgs e) {
            Point logical = ClientToLogical(e.Location);
            switch (mouseState) {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right) {

                        // A right press stays Idle so that MouseUp can show the context menu.
                        if (partition.Contains(logical)) {
                            partition.OnMouseDown(logical, e);
                        }

                    } else if (e.Button == MouseButtons.Left) {

                        if (partition.Contains(logical)) {
                            partition.OnMouseDown(logical, e);
                            if (partition.AdjustTarget != null) {
                                mouseState = eMouseState.Adjust;
                                // Holding Ctrl at the press sets the knob's MouseMultiplier to 1
                                // for this drag.
                                if (partition.AdjustTarget is RotoryKnob && Control.ModifierKeys == Keys.Control)
                                    ((RotoryKnob)partition.AdjustTarget).MouseMultiplier = 1;
                            }
                        }
                        // A left press that starts no adjust pans the view instead.
                        if (mouseState != eMouseState.Adjust) {
                            Cursor = parent.panCursor;
                            // Keeps the pointer inside the form while panning; the clip is cleared
                            // on MouseUp.
                            Cursor.Clip = this.RectangleToScreen(this.ClientRectangle);
                            mouseState = eMouseState.Pan;
                        }
                    }
                    break;
                case eMouseState.Pan:
                    break;
                case eMouseState.Adjust:
                    break;
            }
        }

        private void pbMain_MouseMove(object sender, MouseEventArgs e) {
            Point logical = ClientToLogical(e.Location);
            switch (mouseState) {
                case eMouseState.Idle:
                    stsControlName.Text = "";
                    stsControlValue.Text = "";
                    if (partition.Contains(logical)) {
                        partition.OnMouseMove(logical);
                        if (partition.MouseOverTarget != null) {
                            stsControlName.Text = partition.MouseOverTarget.Name;
                            stsControlValue.Text = partition.MouseOverTarget.ToString();
                        }
                    }
                    break;
                case eMouseState.Pan:
                    // The offset is in client pixels, so the client delta is added without
                    // scaling.
                    pageOffset.X += e.Location.X - lastClientMouseLocation.X;
                    pageOffset.Y += e.Location.Y - lastClientMouseLocation.Y;
                    pbMain.Invalidate();
                    break;
                case eMouseState.Adjust:
                    stsControlValue.Text = "";
                    if (partition.AdjustTarget != null) {
                        partition.OnMouseMove(logical);
                        stsControlValue.Text = partition.AdjustTarget.ToString();
                    }
                    break;
            }
            // Updated in every state so that pan deltas run from one move to the next.
            lastClientMouseLocation = e.Location;
        }

        private void pbMain_MouseUp(object sender, MouseEventArgs e) {
            Point logical = ClientToLogical(e.Location);
            switch (mouseState) {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right) {
                        contextMenu.Show(this.PointToScreen(e.Location));
                    }
                    break;
                case eMouseState.Pan:
                    Cursor = Cursors.Default;
                    Cursor.Clip = Rectangle.Empty;
                    pbMain.Invalidate();
                    mouseState = eMouseState.Idle;
                    break;
                case eMouseState.Adjust:
                    // Only the left button ends an adjust.
                    if (e.Button == MouseButtons.Left) {
                        partition.OnMouseUp(logical, e);
                        mouseState = eMouseState.Idle;
                    }
                    break;
            }
        }

        private void pbMain_MouseDoubleClick(object sender, MouseEventArgs e) {
            Point logical = ClientToLogical(e.Location);
            // The name is empty when the last Idle move found no control, so double-clicking empty
            // space refits the view.
            if (stsControlName.Text == "") {
                // fit canvas
                FitToCanvas();
            } else {
                // over a partition; forward to partition object
                if (partition.Contains(logical))
                    partition.OnDoubleClick(logical, e);
            }
        }

        public Point ClientToLogical(Point client) {
            // The +0.5 rounds positive results to the nearest integer, but (int) truncates toward
            // zero, so anything from -1.5 to 0.5 gives 0. For example, at scale 0.5 and offset 10,
            // client 31 gives 42.
            return new Point((int)((client.X - pageOffset.X) / pageScale + 0.5f), (int)((client.Y - pageOffset.Y) / pageScale + 0.5f));
        }

        public Rectangle ClientToLogical(Rectangle client) {
            Point c1 = ClientToLogical(new Point(client.Left, client.Top));
            Point c2 = ClientToLogical(new Point(client.Right, client.Bottom));
            // The +1 makes the size count both corner pixels.
            return new Rectangle(c1.X, c1.Y, (c2.X - c1.X) + 1, (c2.Y - c1.Y) + 1);
        }

        public Point LogicalToClient(Point logical) {
            return new Point((int)(logical.X * pageScale + pageOffset.X + 0.5), (int)(logical.Y * pageScale + pageOffset.Y + 0.5));
        }

        public Rectangle LogicalToClient(Rectangle logical) {
            Point c1 = LogicalToClient(new Point(logical.Left, logical.Top));
            Point c2 = LogicalToClient(new Point(logical.Right, logical.Bottom));
            return new Rectangle(c1.X, c1.Y, (c2.X - c1.X) + 1, (c2.Y - c1.Y) + 1);
        }

        public PointF PageOffsetFromCL(Point client, Point logical) {
            // Returns the offset that puts the logical point at the client point at the current
            // scale.
            return new PointF(client.X - logical.X * pageScale, client.Y - logical.Y * pageScale);
        }

        public Size ClientDeltaToLogicalDelta(Point a, Point b) {
            a = ClientToLogical(a);
            b = ClientToLogical(b);
            return new Size(b.X - a.X, b.Y - a.Y);
        }

        private string EqFreqToUserValue(int ival) {
            ival /= 20;
            string s = eqFreq[ival].ToString();
            // Five or more digits (10000 Hz and up) are shown in kHz: 12500 → "12.5K", and 10000 →
            // "10K".
            if (s.Length > 4) return ((eqFreq[ival] / 1000.0).ToString("#.##") + "K");
            else return eqFreq[ival].ToString();
        }

        /// <summary>
        /// Snaps to the nearest table entry; a tie goes to the lower one, and values beyond either
        /// end take the end entry. For example, "1100" → 1000 Hz → 340, and "50000" → 20000 Hz →
        /// 600. Only text that will not convert to an int throws.
        /// </summary>
        private int EqFreqFromUserValue(string uval) {
            try {
                int ival = Convert.ToInt32(uval);
                int minimum = 100000000;
                int index = 0;
                for (int i = 0; i < eqFreq.Length; i++) {
                    int delta = Math.Abs(eqFreq[i] - ival);
                    if (delta < minimum) {
                        minimum = delta;
                        index = i;
                    }
                }
                return (index * 20);
            } catch (Exception) {
                throw new Exception("Valid range is 20 to 20000");
            }
        }

        internal int EqFreqFromDeviceValue(int ival) {
            // Only frequencies that are in the table map to a knob position.
            int index = Array.BinarySearch<int>(eqFreq, ival);
            return (index * 20);
        }

        private int EqGainFromUserValue(string uval) {
            try {
                // The quarter is added away from zero, so -1.0 gives -50 as 1.0 gives 50.
                double dval = Convert.ToDouble(uval);
                dval += Math.Sign(dval) * 0.25;
                // At 40 internal units per dB, "0.5" gives 30, which shows back as 0.5.
                return (int)(dval * 40);
            } catch (Exception) {
                throw new Exception("Valid range is -12 to +12");
            }
        }

        internal int EqGainFromDeviceValue(int ival) {
            // Converts tenths of a dB to 40 units per dB: 120 → 480, and -5 → -20.
            double d = Convert.ToDouble(ival) / 10.0;
            return ((int)((d * 20) * 2));
        }

        private int CompRatioFromUserValue(string uval) {
            try {
                double d = Convert.ToDouble(uval);
                return (int)(d * 100);
            } catch (Exception) {
                throw new Exception("Valid range is 1.0 to 10.0");
            }
        }

        private int CompAttackFromUserValue(string uval) {
            try {
                int ival = Convert.ToInt32(uval);
                // Odd values drop to the even value below: "3" → 4, which shows as 2.
                return (ival / 2 * 4);
            } catch (Exception) {
                throw new Exception("Valid range is 2 to 500");
            }
        }

        internal int CompRatioFromDeviceValue(int ival) {
            double d = Convert.ToDouble(ival) / 10.0;
            // For example, 25 → 250.
            return ((int)(d * 100));
        }

        private int CompReleaseFromUserValue(string uval) {
            try {
                int ival = Convert.ToInt32(uval);
                // Truncates to tens before halving: "2505" → 1250.
                return ((ival / 10) * 10 / 2);
            } catch (Exception) {
                throw new Exception("Valid range is 10 to 2500");
            }
        }

        private int CompMakeupFromUserValue(string uval) {
            try {
                double d = Convert.ToDouble(uval);
                // At 20 units per dB, "40" → 800.
                return ((int)(d * 20));
            } catch (Exception) {
                throw new Exception("Valid range is 10 to 2500");
            }
        }

        internal int CompAttackFromDeviceValue(int ival) {
            // One device step is 4 internal units: 250 → 1000.
            double d = Convert.ToDouble(ival) * 2;
            return ((int)(d * 2));
        }

        internal int CompMakeupFromDeviceValue(int ival) {
            double d = Convert.ToDouble(ival) / 10.0;
            // For example, 400 → 800.
            return ((int)(d * 10 * 2));
        }

        internal int CompReleaseFromDeviceValue(int ival) {
            // For example, 250 → 1250.
            double d = Convert.ToDouble(ival) * 10;
            return ((int)(d / 2));
        }

        public void FitToCanvas() {
            // The boundary is empty until BuildMixerControls runs; returning here avoids dividing
            // by a zero size.
            if (boundary.IsEmpty) return;
            float xr = (float)pbMain.ClientRectangle.Width / boundary.Width;
            float yr = (float)pbMain.ClientRectangle.Height / boundary.Height;
            // The smaller ratio fits the whole boundary, and the view is centred on the other
            // axis. For example, a 1340×1240 boundary in a 670×800 client gets scale 0.5 and
            // offset Y (800 − 620) / 2 = 90.
            if (xr < yr) {
                pageOffset.X = 0;
                pageOffset.Y = (pbMain.ClientRectangle.Height - (boundary.Height * xr)) / 2;
                pageScale = xr;
            } else {
                pageOffset.Y = 0;
                pageOffset.X = (pbMain.ClientRectangle.Width - (boundary.Width * yr)) / 2;
                pageScale = yr;
            }
            pbMain.Invalidate();
        }

        private void cmiCopy_Click(object sender, EventArgs e) {
            // A sender that is not a control saves to the copy buffer.
            SaveControlValues(sender, null);
            parent.fxCopyBuffType = MainForm.eFxCopyBuffType.Input;
            cmiPaste.Enabled = true;
        }

        private void cmiPaste_Click(object sender, EventArgs e) {
            // Loading from the buffer suppresses outgoing messages; lifting that here sends each
            // changed value as a manual change would.
            MainForm.suppressOutgoingCommMessages--;
            LoadControlValues(sender, null);
            MainForm.suppressOutgoingCommMessages++;
        }

    }
}
