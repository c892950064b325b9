/*
 * Hosts the calibration panel: a zoomable, pannable canvas on which one CalibrationPartition draws
 * the output-level, loop-offset and tone-frequency knobs, the loop buttons and the current
 * readouts, all placed in logical coordinates. pageScale and pageOffset map logical points to
 * client pixels; Paint applies that mapping as a GDI+ transform, and the mouse handlers map back
 * with ClientToLogical before handing events to the partition. A small Idle/Pan/Adjust state
 * machine decides whether a left drag pans the view or turns a control. Showing the form starts
 * the parent's tone generator in a mode-dependent way and loads a stored level into the volume
 * knob, while switching loops and hiding the form store levels A and B and send them to the
 * parent's amplifier interface and output faders. The Xlate methods convert each knob's internal
 * integer to the text shown to the user and to the integer sent to the device.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using MixerControls;

namespace FenviVio
{
    public partial class CalibrationForm : Form
    {
        /// <summary>
        /// Owner form that supplies shared bitmaps, pens, cursors, the amplifier interface, the
        /// main mode buttons and the output faders used throughout this form.
        /// </summary>
        private MainForm parent;

        /// <summary>
        /// Logical extent of everything drawn. It starts empty and is grown to the partition's
        /// boundary in BuildMixerControls. FitToCanvas does nothing while it is still empty.
        /// </summary>
        private Rectangle boundary = Rectangle.Empty;

        // canvas partitions

        private CalibrationPartition partition = new CalibrationPartition();

        /// <summary>
        /// Idle means no drag is in progress. Pan moves the view with the mouse, and Adjust
        /// forwards mouse moves to the control the partition picked on mouse down.
        /// </summary>
        private enum eMouseState { Idle, Pan, Adjust };
        private eMouseState mouseState;
        /// <summary>
        /// Last client mouse position. Pan mode adds the difference from this point to pageOffset,
        /// so it is updated at the end of every MouseMove.
        /// </summary>
        private Point lastClientMouseLocation;

        /// <summary>
        /// Together with pageOffset this gives client = logical * pageScale + pageOffset. The mouse
        /// wheel keeps the scale roughly between 0.1 and 2.0, and FitToCanvas resets it.
        /// </summary>
        private float pageScale;
        private PointF pageOffset;

        private Font labelFontSm = new Font("Arial", 20.0f, FontStyle.Bold);
        private Font labelFontLg = new Font("Arial", 24.0f, FontStyle.Bold);
        
        /// <summary>
        /// Reused on every paint. It is reset and rebuilt each time rather than allocated anew.
        /// </summary>
        private Matrix gdiMatrix = new Matrix(1, 0, 0, 1, 0, 0);

        internal RotoryKnob calVolumeKnob = new RotoryKnob();
        internal RotoryKnob calVolumeOffsetKnob = new RotoryKnob();
        internal RotoryKnob calFrequencyKnob = new RotoryKnob();

        internal PushButton calLoopButton = new PushButton();
        internal PushButton calPhasedArrayButton = new PushButton();

        internal MixerLabel calCurrentReadout = new MixerLabel();
        internal MixerLabel calCurrentLoopBReadout = new MixerLabel();

        private Bitmap loopABmp;
        private Bitmap loopBBmp;
        private Bitmap loopABBmp;
        private Bitmap illumReadoutBmp;
        /// <summary>
        /// Frequencies the frequency knob can select, in Hz. They must stay in ascending order
        /// because CalFreqFromDeviceValue uses Array.BinarySearch on them.
        /// </summary>
        private static readonly int[] calFreq = new int[] { 100, 500, 1000, 2500, 5000 };
        /// <summary>
        /// Knob units per frequency step. With five frequencies the knob range is 0..120, and any
        /// internal value is integer-divided by 30 to get a table index, so values 0..29 all give
        /// 100 Hz.
        /// </summary>
        private const int FREQ_KNOB_SCALING = 30;

        /// <summary>
        /// Stored calibration levels in dB, with oCalOff being B minus A. Each level is sent to the
        /// device as an integer in tenths of a dB.
        /// </summary>
        private double oCalA = 0d;
        private double oCalB = 0d;
        private double oCalOff = 0d;
        #region Public Properties

        /// <summary>
        /// Level for loop A in dB. It is written from the volume knob when the form hides or when
        /// the loop buttons move off loop A.
        /// </summary>
        public double OutputCalibrationLevelA
        {
            get { return oCalA; }
            set { oCalA = value; }
        
        }

        /// <summary>
        /// Level for loop B in dB. In phased-array mode it is derived as level A plus the offset
        /// knob's value; in the other modes it is taken directly from the volume knob.
        /// </summary>
        public double OutputCalibrationLevelB
        {
            get { return oCalB; }
            set { oCalB = value; }
        }

        /// <summary>
        /// Difference B minus A in dB. LoopControlValueChanged clamps it to -6..+6 to match the
        /// offset knob's range.
        /// </summary>
        public double OutputCalibrationOffset
        {
            get { return oCalOff; }
            set { oCalOff = value; }
        }

        #endregion
        /// <summary>
        /// The parent must already hold its bitmaps and pens, because BuildMixerControls reads them
        /// while this form is being constructed.
        /// </summary>
        public CalibrationForm(MainForm parent)
        {
            this.parent = parent;
            InitializeComponent();
            // The designer does not wire MouseWheel, so it is subscribed here. pbMain_MouseEnter
            // gives the picture box focus so that it receives wheel events.
            pbMain.MouseWheel += new MouseEventHandler(pbMain_MouseWheel);

            // The bitmaps must be loaded before BuildMixerControls, which hands them to the
            // buttons and readouts via AddImage.
            LoadBitmapResources();
            BuildMixerControls();
        }

        private void LoadBitmapResources()
        {
            System.Reflection.Assembly assy = this.GetType().Assembly;

            // Each image is read from an embedded manifest resource under the name given.
            loopABmp = new Bitmap(assy.GetManifestResourceStream("PLADL210.Resources.LoopAButton.bmp"));
            loopBBmp = new Bitmap(assy.GetManifestResourceStream("PLADL210.Resources.LoopBButton.bmp"));
            loopABBmp = new Bitmap(assy.GetManifestResourceStream("PLADL210.Resources.LoopABButton.bmp"));
            illumReadoutBmp = new Bitmap(assy.GetManifestResourceStream("PLADL210.Resources.IllumReadout1x38.bmp"));
        }

        private void BuildMixerControls()
        {
            //
            // Output amplifier controls
            //
            calLoopButton.Name = "Loop Button";
            // The images and tiles are added in the same order as the button values, so value 0
            // shows A and value 1 shows B.
            calLoopButton.AddImage(loopABmp);
            calLoopButton.AddImage(loopBBmp);
            calLoopButton.AddTile("A");
            calLoopButton.AddTile("B");
            calLoopButton.ItemString = "tonegen";
            calLoopButton.SetRange(0, 1);
            calLoopButton.InternalValue = 0;
            calLoopButton.AdjustType = ControlAdjustType.Toggle;
            calLoopButton.ValueChangeEvent += new MixerControl.dValueChange(LoopControlValueChanged);

            // The phased-array button has a third state, AB (value 2). It occupies the same spot
            // as calLoopButton, and only one of the two is made visible depending on the main
            // mode.
            calPhasedArrayButton.Name = "Loop Button";
            calPhasedArrayButton.AddImage(loopABmp);
            calPhasedArrayButton.AddImage(loopBBmp);
            calPhasedArrayButton.AddImage(loopABBmp);
            calPhasedArrayButton.AddTile("A");
            calPhasedArrayButton.AddTile("B");
            calPhasedArrayButton.AddTile("AB");
            calPhasedArrayButton.ItemString = "tonegen";
            calPhasedArrayButton.SetRange(0, 2);
            calPhasedArrayButton.InternalValue = 0;
            calPhasedArrayButton.AdjustType = ControlAdjustType.Toggle;
            calPhasedArrayButton.ValueChangeEvent += new MixerControl.dValueChange(LoopControlValueChanged);

            calVolumeKnob.Name = "Volume Level";
            calVolumeKnob.ItemString = "ovol";
            // Internal range 0..1000 is a piecewise dBFS scale: 0 is -INF, 375 is -24 dB, 500 is
            // -12 dB and 1000 is 0 dB. The four Xlate delegates convert between this scale, the
            // displayed text and device tenths of a dB.
            calVolumeKnob.AddImage(parent.inputKnobBmp);
            calVolumeKnob.TickAdjustPen = parent.InputTickAdjustPen;
            calVolumeKnob.TickIdlePen = parent.InputTickIdlePen;
            calVolumeKnob.GraticulePen = parent.graticulePen;
            calVolumeKnob.SetRange(0, 1000);
            calVolumeKnob.InternalValue = 0;
            calVolumeKnob.AdjustType = ControlAdjustType.Vertical;
            calVolumeKnob.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);
            calVolumeKnob.XlateToUserValue = new MixerControl.dXlateToUserValue(IntDbFsToUserValue);
            calVolumeKnob.XlateFromUserValue = new MixerControl.dXlateFromUserValue(UserValueToIntDbFS);
            calVolumeKnob.XlateToDeviceValue = new MixerControl.dXlateToDeviceValue(IntDbFsDeviceValue);
            calVolumeKnob.XlateFromDeviceValue = new MixerControl.dXlateFromDeviceValue(DeviceValueToDb);
            calVolumeKnob.ValueChangeEvent += new MixerControl.dValueChange(parent.ControlValueChanged);
            calVolumeKnob.DoubleClickEvent += new MixerControl.dDoubleClick(parent.LaunchValueEntryForm);
            // Index selects the channel for this knob. LoopControlValueChanged switches it between
            // 0 for loop A and 1 for loop B.
            calVolumeKnob.Index = 0;   //Default cal A
            calVolumeKnob.Visible = true;

            calVolumeOffsetKnob.Name = "Volume Offset";
            calVolumeOffsetKnob.ItemString = "ovol";
            calVolumeOffsetKnob.AddImage(parent.inputKnobBmp);
            calVolumeOffsetKnob.TickAdjustPen = parent.InputTickAdjustPen;
            calVolumeOffsetKnob.TickIdlePen = parent.InputTickIdlePen;
            calVolumeOffsetKnob.GraticulePen = parent.graticulePen;
            // 80 internal units per dB in 0.5 dB steps, so -480..480 spans -6.0..+6.0 dB.
            calVolumeOffsetKnob.SetRange(-480, 480);
            calVolumeOffsetKnob.InternalValue = 0;
            calVolumeOffsetKnob.AdjustType = ControlAdjustType.Vertical;
            calVolumeOffsetKnob.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);

            // Integer division by 40 gives half-dB steps before halving. For example, 100 gives
            // 100/40 = 2, and 2/2.0 = 1.0.
            calVolumeOffsetKnob.XlateToUserValue = (int ival) =>
            {
              return ((ival / 40) / 2.0).ToString("0.0");
            };
            calVolumeOffsetKnob.XlateFromUserValue = new MixerControl.dXlateFromUserValue(VolGainFromUserValue);
            // Turns the displayed dB into device tenths of a dB through half-dB steps. For
            // example, internal 100 is shown as "1.0"; doubled that is 2, and times 5 gives 10.
            calVolumeOffsetKnob.XlateToDeviceValue = (int ival) =>
            {
              //convert user value to device offset dB.
              return ((int) (Convert.ToDouble(calVolumeOffsetKnob.XlateToUserValue(ival)) * 2.0))*5;
            }; 

            calVolumeOffsetKnob.XlateFromDeviceValue = new MixerControl.dXlateFromDeviceValue(VolGainFromDeviceValue);

            calVolumeOffsetKnob.ValueChangeEvent += new MixerControl.dValueChange(OffsetControlValueChanged);
            calVolumeOffsetKnob.DoubleClickEvent += new MixerControl.dDoubleClick(parent.LaunchValueEntryForm);
            // With Index 1, OffsetControlValueChanged addresses channel "2", that is, loop B.
            calVolumeOffsetKnob.Index = 1;
            calVolumeOffsetKnob.Visible = false;

            calFrequencyKnob.Name = "Calibration Frequency";
            calFrequencyKnob.ItemString = "tonefreq";
            calFrequencyKnob.AddImage(parent.inputKnobBmp);
            calFrequencyKnob.TickAdjustPen = parent.InputTickAdjustPen;
            calFrequencyKnob.TickIdlePen = parent.InputTickIdlePen;
            calFrequencyKnob.GraticulePen = parent.graticulePen;
            // 4 steps times 30 gives the range 0..120 for the five table frequencies.
            calFrequencyKnob.SetRange(0, (CalibrationForm.calFreq.Length - 1) * FREQ_KNOB_SCALING);
            calFrequencyKnob.InternalValue = 0;
            calFrequencyKnob.AdjustType = ControlAdjustType.Vertical;
            calFrequencyKnob.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);
            calFrequencyKnob.XlateToUserValue = new MixerControl.dXlateToUserValue(CalFreqToUserValue);
            calFrequencyKnob.XlateFromUserValue = new MixerControl.dXlateFromUserValue(CalFreqFromUserValue);
            calFrequencyKnob.XlateToDeviceValue = (int ival) =>
            {
                // Maps the knob to the table frequency in Hz. For example, internal 60 gives 60/30
                // = 2, which is 1000 Hz.
                return CalibrationForm.calFreq[ival / FREQ_KNOB_SCALING];
            };
            calFrequencyKnob.XlateFromDeviceValue = new MixerControl.dXlateFromDeviceValue(CalFreqFromDeviceValue);
            calFrequencyKnob.ValueChangeEvent += new MixerControl.dValueChange(parent.ControlValueChanged);
            calFrequencyKnob.DoubleClickEvent += new MixerControl.dDoubleClick(parent.LaunchValueEntryForm);
            calFrequencyKnob.Visible = true;

            calCurrentReadout.Index = 0;
            calCurrentReadout.TextBrush = new SolidBrush(Color.Black);
            calCurrentReadout.TextFont = labelFontLg;
            calCurrentReadout.AddImage(illumReadoutBmp);
            calCurrentReadout.SetRange(0, 1);
            calCurrentReadout.InternalValue = 0;
            calCurrentReadout.Name = String.Format("{0:0.00}", 0.0);

            calCurrentLoopBReadout.Index = 0;
            calCurrentLoopBReadout.TextBrush = new SolidBrush(Color.Black);
            calCurrentLoopBReadout.TextFont = labelFontLg;
            calCurrentLoopBReadout.AddImage(illumReadoutBmp);
            calCurrentLoopBReadout.SetRange(0, 1);
            calCurrentLoopBReadout.InternalValue = 0;
            calCurrentLoopBReadout.Name = String.Format("{0:0.00}", 0.0);
            calCurrentLoopBReadout.Visible = false;

            // All positions below are in the partition's logical coordinates, which the view
            // scales to the picture box.
            partition.BgColor = parent.matrixBgBrush;
            partition.Location = new Point(0, 0);
            partition.Size = new Size(1340, 1240);

            int top = 320;
            // The volume and offset knobs share one position; LoopControlValueChanged shows at
            // most one of them at a time.
            partition.AddControl(calVolumeKnob, 600, top);
            partition.AddControl(calVolumeOffsetKnob, 600, top);

            top += 350;
            partition.AddControl(calFrequencyKnob, 600, top);

            // The separator sits 150 units below the frequency knob, and the two current readouts
            // are placed relative to it.
            partition.CurrentSepY = top + 150;
            partition.AddControl(calLoopButton, 150, 300);
            partition.AddControl(calPhasedArrayButton, 150, 300);

            partition.RightColumnX = 275;
            partition.AddControl(calCurrentReadout, 900, partition.CurrentSepY + 225);
            partition.AddControl(calCurrentLoopBReadout, 900, partition.CurrentSepY + 325);

            partition.Visible = true;
            partition.RenderRequestEvent += parent.RenderRequest;

            // The partition's extent becomes the area FitToCanvas scales to fill the picture box.
            boundary = Rectangle.Union(boundary, partition.Boundary);
        }

        private void CalibrationForm_Load(object sender, EventArgs e)
        {
            // Paste is offered only when the parent's copy buffer holds the Input type.
            cmiPaste.Enabled = (parent.fxCopyBuffType == MainForm.eFxCopyBuffType.Input);
            FitToCanvas();
        }

        internal bool Displayed()
        {
            bool displayed = false;
            // When called off the UI thread, the check runs again on the UI thread and its result
            // is returned through the captured variable; a form with no handle is not shown.
            if (InvokeRequired && IsHandleCreated)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    displayed = Displayed();
                }));
            }
            else if (Visible) displayed = true;
            return displayed;
        }

        //Future 
        internal void LoadControlValues(object sender, AmpState.FxControlValues[] fxCtrlVals)
        {
 
        }

        internal void SaveControlValues(object sender, AmpState.FxControlValues[] fxCtrlVals)
        {
       
        }

        /// <summary>
        /// Hiding the form stops the tone generator and stores the knob's level for the loop being
        /// calibrated. Showing it resets the frequency and the buttons for the current main mode
        /// and restarts the tone.
        /// </summary>
        private void CalibrationForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                parent.ampInterface.SetCommand("", "tonegen", 0);

                double cvdb;

                // "-INF" is what IntDbFsToUserValue returns for knob position 0, and it cannot be
                // parsed as a number, so -96 dB is used in its place.
                if (calVolumeKnob.UserValue == "-INF")    //cvdb init
                {
                    cvdb = -96.0;
                }
                else
                {
                    cvdb = Convert.ToDouble(calVolumeKnob.UserValue);
                }

                // mainModeButtons[1] set to 1 means phased-array mode. Any other state is handled
                // in the else branch as the Cal A / Cal B path.
                if (parent.mainModeButtons[1].InternalValue == 1)  //Phased Array
                {
                    // The phased-array button is the one shown in this mode. In its AB state
                    // both levels were stored when it was entered, so nothing is left to store.
                    if (calPhasedArrayButton.InternalValue == 0) // Calibrate loop A
                    {
                        OutputCalibrationLevelA = cvdb;
                        // Levels go to the device in tenths of a dB, truncated. For example, -12.5
                        // dB is sent as -125 to channel "1".
                        parent.ampInterface.SetCommand("1", "ocal", (int)(OutputCalibrationLevelA * 10.0));
                        parent.outputFaders[0].UserValue = OutputCalibrationLevelA.ToString();
                    }
                    else if (calPhasedArrayButton.InternalValue == 1) // Calibrate loop B, adding back the offset (relative to A)
                    {
                        // In this state the offset knob is the one shown, so B is rebuilt from A
                        // and the offset. For example, A = -10 and an offset of 1.5 give B = -8.5.
                        OutputCalibrationLevelB = OutputCalibrationLevelA
                            + Convert.ToDouble(calVolumeOffsetKnob.UserValue);
                        parent.ampInterface.SetCommand("2", "ocal", (int)(OutputCalibrationLevelB * 10.0));
                        parent.outputFaders[1].UserValue = OutputCalibrationLevelB.ToString();
                    }
                }
                else // Cal A or Cal B mode
                {
                    // Loop button value 0 means loop A; any other value is stored as loop B.
                    if (calLoopButton.InternalValue == 0) // Calibrate loop A
                    {
                        OutputCalibrationLevelA = cvdb;
                        parent.ampInterface.SetCommand("1", "ocal", (int)(OutputCalibrationLevelA * 10.0));
                        parent.outputFaders[0].UserValue = OutputCalibrationLevelA.ToString();
                    }
                    else
                    {
                        OutputCalibrationLevelB = cvdb;
                        parent.ampInterface.SetCommand("2", "ocal", (int)(OutputCalibrationLevelB * 10.0));
                        parent.outputFaders[1].UserValue = OutputCalibrationLevelB.ToString();
                    }
                }
            }
            else
            {
                // Half of the range 0..120 is 60, which selects index 2 (1000 Hz) each time the
                // form is shown.
                calFrequencyKnob.InternalValue = (CalibrationForm.calFreq.Length - 1) * FREQ_KNOB_SCALING / 2;

                // mainModeButtons[0] set to 1 is the amp test mode. Here the loop button starts on
                // A and can be toggled, and the tone generator is sent 1.
                if (parent.mainModeButtons[0].InternalValue == 1)  //Amp test
                {
                    calLoopButton.Visible = true;
                    calPhasedArrayButton.Visible = false;
                    calLoopButton.InternalValue = 0;
                    calLoopButton.Enabled = true;
                    parent.ampInterface.SetCommand("", "tonegen", 1);
                    calVolumeKnob.UserValue = OutputCalibrationLevelA.ToString();
                }
                else if (parent.mainModeButtons[1].InternalValue == 1)  //Phased Array
                {
                    calLoopButton.Visible = false;
                    calPhasedArrayButton.Visible = true;
                    calPhasedArrayButton.InternalValue = 0;
                    calPhasedArrayButton.Enabled = true;
                    parent.ampInterface.SetCommand("", "tonegen", 1);
                    calVolumeKnob.UserValue = OutputCalibrationLevelA.ToString();
                }
                else  // Output Cal A or Cal B mode
                {
                    // In Cal A / Cal B mode the loop button is fixed on B and disabled, the tone
                    // generator is sent 2, and the knob shows level B.
                    calLoopButton.Visible = true;
                    calPhasedArrayButton.Visible = false;
                    calLoopButton.InternalValue = 1;
                    calLoopButton.Enabled = false;
                    parent.ampInterface.SetCommand("", "tonegen", 2);

                    calVolumeKnob.UserValue = OutputCalibrationLevelB.ToString();
                }

                // Clears the loop messages from any earlier phased-array session and hides the
                // second readout until the AB state is chosen again.
                partition.LoopAMsg = string.Empty;
                partition.LoopBMsg = string.Empty;
                calCurrentLoopBReadout.Visible = false;
                pbMain.Invalidate();
            }
        }

        /// <summary>
        /// Translating and then scaling with the default prepend order maps a logical point to
        /// logical * pageScale + pageOffset, the same formula LogicalToClient uses.
        /// </summary>
        private void pbMain_Paint(object sender, PaintEventArgs pe)
        {
            gdiMatrix.Reset();
            gdiMatrix.Translate(pageOffset.X, pageOffset.Y);
            gdiMatrix.Scale(pageScale, pageScale);
            pe.Graphics.Transform = gdiMatrix;

            pe.Graphics.SmoothingMode = parent.appState.GraphicsQuality;

            // The dirty region is converted to logical units so the partition can clip its drawing
            // against it. The background pass is drawn before the overlay pass.
            Rectangle clientClipRect = ClientToLogical(pe.ClipRectangle);
            partition.Render(pe.Graphics, clientClipRect, (int)ePass.Background);
            partition.Render(pe.Graphics, clientClipRect, (int)ePass.Overlay);

        }

        private void pbMain_Resize(object sender, EventArgs e)
        {
            // Refitting on resize keeps the whole partition visible but discards any zoom or pan
            // the user had set.
            FitToCanvas();
            pbMain.Invalidate();
        }

        private void pbMain_MouseEnter(object sender, EventArgs e)
        {
            if (!pbMain.Focused)
            {
                // The picture box needs focus to receive MouseWheel events.
                pbMain.Focus();
            }
            // Seeds the pan delta base so that the first MouseMove after entering does not jump.
            lastClientMouseLocation = PointToClient(Control.MousePosition);
        }

        private void pbMain_MouseLeave(object sender, EventArgs e)
        {
            // Sends the partition a synthetic left-button up at the last known position, so a knob
            // being turned is released when the mouse leaves the canvas.
            Point mouseLocation = ClientToLogical(lastClientMouseLocation);
            MouseEventArgs mouseEvent = new MouseEventArgs(MouseButtons.Left, 1, mouseLocation.X, mouseLocation.Y, 0);
            partition.OnMouseUp(mouseLocation, mouseEvent);
        }

        /// <summary>
        /// Zooms around the cursor. The logical point under the mouse is captured before the scale
        /// changes, and the offset is then recomputed so that the same point stays under the mouse.
        /// </summary>
        private void pbMain_MouseWheel(object sender, MouseEventArgs e)
        {
            Point oldMouseLogical = ClientToLogical(e.Location);

            // Only a plain wheel or Ctrl+wheel zooms. Other modifier combinations are ignored.
            if (Control.ModifierKeys == Keys.None ||
                Control.ModifierKeys == Keys.Control)
            {
                if (e.Delta < 0)
                {
                    if (pageScale > 0.1f)
                    {
                        // Each notch scales by 7/8, or by 15/16 with Ctrl for finer steps. The
                        // bound is checked before the step, so the scale can end slightly past 0.1
                        // or 2.0.
                        pageScale *= (Control.ModifierKeys == Keys.Control) ? (15.0f / 16.0f) : (7.0f / 8.0f);
                    }
                }
                else
                {
                    if (pageScale < 2.0)
                    {
                        pageScale /= (Control.ModifierKeys == Keys.Control) ? (15.0f / 16.0f) : (7.0f / 8.0f);
                    }
                }
                // Plain steps within 8% of 1 snap to exactly 1; Ctrl's finer steps do not, so they
                // can leave 1.
                if (Control.ModifierKeys != Keys.Control && pageScale >= 0.92f && pageScale <= 1.08f)
                    pageScale = 1.0f;

                // adjust pageOffset so that oldMouseLogical is now at mouse location

                pageOffset = PageOffsetFromCL(e.Location, oldMouseLogical);

                // pageOffset comes from client = logical * pageScale + offset. For example, client
                // x 100, logical x 200 and scale 0.5 give an offset of 0.
                pbMain.Invalidate();
            }
        }

        /// <summary>
        /// Only the Idle state reacts. A left press on a control enters Adjust, and a left press
        /// anywhere else enters Pan; a press during a drag is ignored.
        /// </summary>
        private void pbMain_MouseDown(object sender, MouseEventArgs e)
        {
            Point mouseLogical = this.ClientToLogical(e.Location);

            switch (mouseState)
            {
                case eMouseState.Idle:

                    // check for context menu

                    if (e.Button == MouseButtons.Right)
                    {
                        // context menu doesn't seem to work in a derived Control, so do it manually

                        if (partition.Contains(mouseLogical))
                        {
                            // A right press is still forwarded to the partition so it can note the
                            // target. The menu itself opens on mouse up in pbMain_MouseUp.
                            partition.OnMouseDown(mouseLogical, e);
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        if (partition.Contains(mouseLogical))
                        {
                            partition.OnMouseDown(mouseLogical, e);

                            // AdjustTarget is set by the partition only when the press landed on
                            // an adjustable control.
                            if (partition.AdjustTarget != null)
                            {
                                mouseState = eMouseState.Adjust;

                                if (partition.AdjustTarget is RotoryKnob)
                                {
                                    // With Ctrl held, a knob's MouseMultiplier is set to 1 for
                                    // this drag.
                                    if (Control.ModifierKeys == Keys.Control)
                                    {
                                        (partition.AdjustTarget as RotoryKnob).MouseMultiplier = 1;
                                    }
                                }
                            }
                        }

                        if (mouseState != eMouseState.Adjust)
                        {
                            Cursor = parent.panCursor;
                            // Confines the cursor to the form's client area on screen during a
                            // pan. MouseUp removes the clip again.
                            Cursor.Clip = this.RectangleToScreen(this.ClientRectangle);
                            mouseState = eMouseState.Pan;
                        }
                    }
                    break;
                
                case eMouseState.Pan:
                case eMouseState.Adjust:
                    break;
            }
        }

        private void pbMain_MouseMove(object sender, MouseEventArgs e)
        {
            Point mouseLogical = this.ClientToLogical(e.Location);

            switch (mouseState)
            {
                case eMouseState.Idle:

                    // The labels are cleared first, so they stay empty when the mouse is over no
                    // control. pbMain_MouseDoubleClick uses that empty name to decide whether to
                    // refit.
                    stsControlName.Text = "";
                    stsControlValue.Text = "";

                    if (partition.Contains(mouseLogical))
                    {
                        partition.OnMouseMove(mouseLogical);
                        if (partition.MouseOverTarget != null)
                        {
                            stsControlName.Text = partition.MouseOverTarget.Name;
                            stsControlValue.Text = partition.MouseOverTarget.ToString();
                        }
                    }
                    break;

                case eMouseState.Pan:
                    // Pans by the raw client-pixel delta, so the view moves with the cursor at any
                    // zoom level.
                    pageOffset.X += e.Location.X - lastClientMouseLocation.X;
                    pageOffset.Y += e.Location.Y - lastClientMouseLocation.Y;
                    pbMain.Invalidate();
                    break;

                case eMouseState.Adjust:
                    stsControlValue.Text = "";
                    if (partition.AdjustTarget != null)
                    {
                        partition.OnMouseMove(mouseLogical);
                        stsControlValue.Text = partition.AdjustTarget.ToString();
                    }

                    break;
            }

            // Updated in every state so the next Pan delta is measured from this event.
            lastClientMouseLocation = e.Location;
        }

        private void pbMain_MouseUp(object sender, MouseEventArgs e)
        {
            Point mouseLogical = this.ClientToLogical(e.Location);

            switch (mouseState)
            {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right)
                    {
                        // The context menu is shown by hand at the click's screen position rather
                        // than through a ContextMenuStrip property.
                        contextMenu.Show(PointToScreen(e.Location));
                    }
                    break;

                case eMouseState.Pan:
                    Cursor = Cursors.Default;
                    Cursor.Clip = Rectangle.Empty;

                    pbMain.Invalidate();
                    mouseState = eMouseState.Idle;
                    break;

                case eMouseState.Adjust:
                    // Only the left button ends an adjustment, so a right release during a drag
                    // leaves the knob engaged.
                    if (e.Button == MouseButtons.Left)
                    {
                        partition.OnMouseUp(mouseLogical, e);
                        mouseState = eMouseState.Idle;
                    }
                    break;
            }
        }

        private void pbMain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point mouseLogical = this.ClientToLogical(e.Location);

            // An empty control name means the last idle hover found no control, so a double-click
            // there refits the view.
            if (stsControlName.Text == "")  // not over a control
            {
                FitToCanvas();
                return;
            }

            if (partition.Contains(mouseLogical))
            {
                partition.OnDoubleClick(mouseLogical, e);
            }
        }

        #region Coordinate Transforms

        /// <summary>
        /// Inverse of the view mapping, adding 0.5 before truncating to an integer. For example,
        /// with offset 50 and scale 0.4, client x 250 gives (250 - 50) / 0.4 = 500.
        /// </summary>
        public Point ClientToLogical(Point client)
        {
            return new Point((int)((client.X - pageOffset.X) / pageScale + .5f),
                (int)((client.Y - pageOffset.Y) / pageScale + .5f));
        }

        public Rectangle ClientToLogical(Rectangle client)
        {
            Point location = ClientToLogical(new Point(client.Left, client.Top));
            Point oppCorner = ClientToLogical(new Point(client.Right, client.Bottom));

            // Both corners are converted separately and 1 is added to each span, so the result
            // includes both edge pixels.
            return new Rectangle(location.X, location.Y,
                oppCorner.X - location.X + 1, oppCorner.Y - location.Y + 1);
        }

        public Point LogicalToClient(Point logical)
        {
            return new Point((int)(logical.X * pageScale + pageOffset.X + .5),
                (int)(logical.Y * pageScale + pageOffset.Y + .5));
        }

        public Rectangle LogicalToClient(Rectangle logical)
        {
            Point location = LogicalToClient(new Point(logical.Left, logical.Top));
            Point oppCorner = LogicalToClient(new Point(logical.Right, logical.Bottom));

            return new Rectangle(location.X, location.Y,
                oppCorner.X - location.X + 1, oppCorner.Y - location.Y + 1);
        }

        /// <summary>
        /// Returns the offset that places the given logical point at the given client point under
        /// the current pageScale.
        /// </summary>
        public PointF PageOffsetFromCL(Point client, Point logical)
        {
            return new PointF(client.X - logical.X * pageScale, client.Y - logical.Y * pageScale);
        }

        /// <summary>
        /// Converts both points before subtracting, so the result is a logical distance at the
        /// current zoom.
        /// </summary>
        public Size ClientDeltaToLogicalDelta(Point a, Point b)
        {
            a = ClientToLogical(a);
            b = ClientToLogical(b);
            return new Size(b.X - a.X, b.Y - a.Y);
        }

        #endregion

        #region Button events


        /// <summary>
        /// Runs when either loop button changes. It first reads the volume knob, which still shows
        /// the previous loop's level, and then stores that level for the previous loop and loads
        /// the new loop's level into the knob.
        /// </summary>
        internal void LoopControlValueChanged(MixerControl sender)
        {
             double cvdb; 

            if (calVolumeKnob.UserValue == "-INF")    //init cvdb
            {
                cvdb = -96.0;
            }
            else
            {
                cvdb = Convert.ToDouble(calVolumeKnob.UserValue);
            }

            // In phased-array mode, state 0 shows the volume knob for A, state 1 shows the offset
            // knob for B relative to A, and state 2 (AB) hides both.
            if (parent.mainModeButtons[1].InternalValue == 1)  //Phased Array
            {
                if (calPhasedArrayButton.InternalValue == 0) // Calibrate Primary
                {
                    calVolumeKnob.Visible = true;
                    calVolumeOffsetKnob.Visible = false;
                    calVolumeKnob.Index = 0;
                }
                else if (calPhasedArrayButton.InternalValue == 1)
                {
                    calVolumeKnob.Visible = false;
                    calVolumeOffsetKnob.Visible = true;
                }
                else
                {
                    calVolumeKnob.Visible = false;
                    calVolumeOffsetKnob.Visible = false;
                }
            }
            else //CalA or CalB
            {
                calVolumeKnob.Visible = true;
                calVolumeOffsetKnob.Visible = false;

                if (calLoopButton.InternalValue == 0) // Calibrate Primary
                {
                    calVolumeKnob.Index = 0;
                }
                else
                {
                    calVolumeKnob.Index = 1;
                }
            }

            // Resets the parent's running averages for the loop currents so readings from the
            // previous loop are not carried over.
            parent.loopCurAvg = parent.loopCurBAvg = 0.0;
            

            if (parent.mainModeButtons[1].InternalValue == 1)  //Phased Array
            {
                if (sender.InternalValue == 0) // Calibrate loop A
                {
                    partition.LoopAMsg = string.Empty;
                    partition.LoopBMsg = string.Empty;
                    calCurrentLoopBReadout.Visible = false;
                    calVolumeKnob.UserValue = OutputCalibrationLevelA.ToString();
                }
                else if (sender.InternalValue == 1) // Calibrate loop B
                {
                    // The loop A message records the frequency currently selected on the knob.
                    partition.LoopAMsg = string.Format("Loop A: {0:0.00} amps @ {1}Hz",
                            calCurrentReadout.Name, CalFreqToUserValue(calFrequencyKnob.InternalValue));
                    partition.LoopBMsg = string.Empty;

                    calCurrentLoopBReadout.Visible = false;

                    // Leaving state 0 stores the knob's reading as level A before the offset is
                    // derived from it.
                    OutputCalibrationLevelA = cvdb;
                    parent.ampInterface.SetCommand("1", "ocal", (int)(OutputCalibrationLevelA * 10.0));
                    parent.outputFaders[0].UserValue = OutputCalibrationLevelA.ToString();
                    // calculate and propagate the default offset
                    // no offset if level B has not yet been set
                    if (OutputCalibrationLevelB <= -102.0)
                        OutputCalibrationOffset = 0.0;
                    else
                    {
                        // For example, with B = -4 and A = -12 the offset is 8, which is clamped
                        // to 6.
                        OutputCalibrationOffset = OutputCalibrationLevelB - OutputCalibrationLevelA;
                        if (OutputCalibrationOffset < -6.0) OutputCalibrationOffset = -6.0;
                        else if (OutputCalibrationOffset > 6.0) OutputCalibrationOffset = 6.0;
                        calVolumeOffsetKnob.UserValue = OutputCalibrationOffset.ToString();
                    }
                }
                else
                {
                    partition.LoopAMsg = "Loop A: ";
                    partition.LoopBMsg = "Loop B: ";
                    calCurrentLoopBReadout.Visible = true;

                    // Entering AB rebuilds B from A plus the offset knob's value and sends it to
                    // channel "2".
                    OutputCalibrationLevelB = OutputCalibrationLevelA
                        + Convert.ToDouble(calVolumeOffsetKnob.UserValue);
                    parent.ampInterface.SetCommand("2", "ocal", (int)(OutputCalibrationLevelB * 10.0));
                    parent.outputFaders[1].UserValue = OutputCalibrationLevelB.ToString();
                }
            }
            else  //Cal A or Cal B
            {
                partition.LoopAMsg = string.Empty;
                partition.LoopBMsg = string.Empty;

                if (sender.InternalValue == 0) // Calibrate loop A
                {
                    calVolumeKnob.UserValue = OutputCalibrationLevelA.ToString();

                    // In this mode the knob was showing B before the change back to A, so its
                    // reading is stored as level B.
                    OutputCalibrationLevelB = cvdb;
                    parent.ampInterface.SetCommand("2", "ocal", (int)(OutputCalibrationLevelB * 10.0));
                    parent.outputFaders[1].UserValue = OutputCalibrationLevelB.ToString();

                }
                else // Calibrate loop B
                {
                    calVolumeKnob.UserValue = OutputCalibrationLevelB.ToString();

                    // Level A is written from the knob only in amp test mode. In Cal A / Cal B
                    // mode the button is disabled and fixed on B.
                    if (parent.mainModeButtons[0].InternalValue == 1)  //Amp Test Mode only
                    {
                        OutputCalibrationLevelA = cvdb;
                        parent.ampInterface.SetCommand("1", "ocal", (int)(OutputCalibrationLevelA * 10.0));
                        parent.outputFaders[0].UserValue = OutputCalibrationLevelA.ToString();
                    }
                }
            }

            pbMain.Invalidate();

            // Passes the button itself to the parent's ControlValueChanged, the same handler the
            // volume and frequency knobs use.
            parent.ControlValueChanged(sender);
        }

        /// <summary>
        /// Sends the absolute loop B level, that is, level A plus the offset, to the channel given
        /// by the knob's Index.
        /// </summary>
        internal void OffsetControlValueChanged(MixerControl sender)
        {
            double cal;
            double v;
            double vdb;

            if (sender.UserValue == "-INF")   //init vdb
            {
                vdb = -96.0;
            }
            else
            {
                vdb = Convert.ToDouble(sender.UserValue);
            }

            cal = OutputCalibrationLevelA;

            // Device units are tenths of a dB. For example, A = -10 and an offset of 1.5 give (-10
            // + 1.5) * 10 = -85.
            v = (cal + vdb) * 10;     


            // Index + 1 is formatted in hex, so Index 1 addresses channel "2".
            parent.ampInterface.SetCommand((sender.Index + 1).ToString("X"),
                sender.ItemString,
                v.ToString());

        }
        #endregion
        #region Knob XLate

        /// <summary>
        /// Converts typed dB into the offset knob's 80-per-dB scale. Any text that fails to parse
        /// is reported with a single range message.
        /// </summary>
        private int VolGainFromUserValue(string uval)
        {
            try
            {
                // The quarter is added away from zero. For example 1.0 gives 1.25 * 80 = 100,
                // which XlateToUserValue turns back into 1.0, and -1.0 gives -100.
                double db = Convert.ToDouble(uval);
                // Math.Sign(0) is 0, so "0" maps to 0.
                db += Math.Sign(db) * 0.25;
                return (int)(db * 80.0);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is -6 to +6");
            }
        }

        internal int VolGainFromDeviceValue(int ival)
        {
            // Device tenths of a dB become knob units. For example, 15 gives 1.5 dB, and 1.5 * 80
            // = 120.
            double db = Convert.ToDouble(ival) / 10;
            return (int)(db * 40 * 2);
        }

        /// <summary>
        /// Maps knob 0..1000 to dBFS text in three linear segments, working in doubled dB and
        /// halving at the end. The int cast truncates, so the output moves in 0.5 dB steps.
        /// </summary>
        internal string IntDbFsToUserValue(int x)
        {
            if (x == 0)
            {
                return "-INF";
            }

            double m, b;
            // For example, x = 750 gives 0.048 * 750 - 48 = -12, and -12 / 2 is "-6.0". x = 500
            // gives -12.0, and 1000 gives 0.0.
            if (x >= 500)   // map to -12..0 dBFS
            {
                m = 0.048;
                b = -48;
            }
            else if (x >= 375)   // map to -24..-12 dBFS
            {
                m = 0.192;
                b = -120;
            }
            else   // map to -96..-24 dBFS
            {
                // At the bottom of this segment, x = 1 gives (int)(0.384 - 192) = -191, which is
                // shown as "-95.5".
                m = 0.384;
                b = -192;
            }

            return ((int)(m * x + b) / 2.0).ToString("0.0");
        }

        /// <summary>
        /// Inverse of IntDbFsToUserValue, with slopes and intercepts chosen so the segment ends
        /// meet. -12 dB maps to 500, -24 dB to 375, and -96 dB to 0.
        /// </summary>
        internal int UserValueToIntDbFS(string input)
        {
            // Any text containing i or n, such as "-inf", maps to position 0, which is displayed
            // as -INF.
            input = input.ToLower();

            // check for -Inf or +Inf
            if (input.Contains("i") || input.Contains("n"))    // either I or N must be an infinity character
                return 0;

            // otherwise, assume a float and try to convert
            try
            {
                double dinput = Convert.ToDouble(input);

                // limit to -96dB
                if (dinput < -96.0) dinput = -96.0;

                double m, b;
                if (dinput >= -12.0)    // map -12dB..0dBFS to 500..1000
                {
                    // For example, -6 dB gives 41.6666667 * -6 + 1000 = 750, matching
                    // IntDbFsToUserValue(750).
                    m = 41.6666667;
                    b = 1000;
                }

                else if (dinput >= -24.0)    // map -24dB..-12dBFS to 375..500
                {
                    m = 10.4166667;
                    b = 625;
                }

                else     // map -96dB..-24dBFS to 0..375
                {
                    m = 5.20833333;
                    b = 500;
                }

                return (int)(m * dinput + b);
            }
            catch (Exception) { }

            // Text that fails to parse falls through to 0, the -INF position.
            return 0;
        }

        /// <summary>
        /// Converts a knob position to device tenths of a dB through the displayed text, so the
        /// device gets the same 0.5 dB quantization the user sees. -INF is sent as -960.
        /// </summary>
        internal int IntDbFsDeviceValue(int input)
        {
            string userVal = IntDbFsToUserValue(input);

            if (userVal == "-INF")
                return -960;

            double fval = Convert.ToDouble(userVal);

            return (int)(fval * 10);
        }

        /// <summary>
        /// Device tenths of a dB become a knob position. For example, -60 gives -6.0 dB, which maps
        /// to 750.
        /// </summary>
        internal int DeviceValueToDb(int dval)
        {
            double ddb = dval / 10.0;
            return UserValueToIntDbFS(ddb.ToString());
        }

        private string CalFreqToUserValue(int ival)
        {
            // Internal values are turned into a table index first, so 0..29 gives index 0.
            ival /= FREQ_KNOB_SCALING;

            // convert 5000 to 5K, etc.
            string pat = calFreq[ival].ToString();
            // Only values of five or more digits are shown in thousands with a K suffix, so 12500
            // would read "12.5K". Each table entry has at most four digits and is printed as is.
            if (pat.Length > 4)
                return (calFreq[ival] / 1000.0).ToString("#.##") + 'K';

            return calFreq[ival].ToString();
        }

        /// <summary>
        /// Snaps a typed frequency to the nearest table entry. For example, "700" is 200 from 500
        /// and 300 from 1000, so it gives index 1 and knob value 30. On a tie the lower entry wins
        /// because the comparison is strict.
        /// </summary>
        private int CalFreqFromUserValue(string uval)
        {
            try
            {
                int val = Convert.ToInt32(uval);
                int minDiff = 100000000;
                int closestIndex = 0;

                for (int i = 0; i < calFreq.Length; i++)
                {
                    int diff = Math.Abs(calFreq[i] - val);
                    if (diff < minDiff)
                    {
                        minDiff = diff;
                        closestIndex = i;
                    }
                }
                return closestIndex * FREQ_KNOB_SCALING;
            }
            catch (Exception)
            {
                // Any text that is not an integer is reported with this range message.
                throw new Exception("Valid range is 20 to 20000");
            }
        }

        internal int CalFreqFromDeviceValue(int ival)
        {
            // An exact table frequency gives its index times 30, for example 2500 gives 90. For a
            // value not in the table, BinarySearch returns a negative number, which is multiplied
            // the same way.
            int ndx = Array.BinarySearch(calFreq, ival);
            return ndx * FREQ_KNOB_SCALING;
        }

        #endregion

        #region General Form Functions

        /// <summary>
        /// Scales the boundary to fill the picture box by the smaller of the two axis ratios and
        /// centers it along the other axis.
        /// </summary>
        public void FitToCanvas()
        {
            if (boundary.IsEmpty)
                return;

            float factorX = (float)pbMain.ClientRectangle.Width / boundary.Width;
            float factorY = (float)pbMain.ClientRectangle.Height / boundary.Height;

            // For example, with a 500x400 box and a 1000x1000 boundary, factorX is 0.5 and factorY
            // is 0.4, so the else branch picks a scale of 0.4 and offset X = (500 - 400) / 2 = 50.
            if (factorX < factorY)  // blank space is top and bottom
            {
                pageOffset.X = 0;
                pageOffset.Y = (pbMain.ClientRectangle.Height - boundary.Height * factorX) / 2.0f;
                pageScale = factorX;
            }
            else
            {
                pageOffset.Y = 0;
                pageOffset.X = (pbMain.ClientRectangle.Width - boundary.Width * factorY) / 2.0f;
                pageScale = factorY;
            }

            pbMain.Invalidate();
        }

        #endregion
    }
}
