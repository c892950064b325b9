/*
 * Shows and edits the input trim settings of one channel at a time on a zoomable, pannable canvas.
 * BuildMixerControls places three input-type buttons and a gain knob on one partition, and
 * pbMain_Paint draws that partition through a scale-and-offset transform. LoadControlValues copies
 * a channel's entries from the caller's trimValues and trimTypes arrays into the controls,
 * choosing which controls are visible and how the knob converts values, and SaveControlValues
 * writes them back. The mouse handlers run a small Idle/Pan/Adjust state machine, and every point
 * goes through ClientToLogical, so pageScale and pageOffset must be set by FitToCanvas before
 * input or painting.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

using MixerControls;

namespace FenviVio 
{
	public partial class InputTrimForm : Form 
    {
        /// <summary>
        /// Owner that supplies the knob bitmap, pens, brush, pan cursor, amp interface and
        /// value-change handlers; BuildMixerControls reads it, so it must be non-null at
        /// construction.
        /// </summary>
        private MainForm parent;
        /// <summary>
        /// Channel index the controls currently show; LoadControlValues, SaveControlValues and
        /// TrimModeValueChanged all set it from the sender's Index.
        /// </summary>
        private int currentIndex;
        // Form layout variables
        public const int MIN_MIC_TRIM = 9;
        /// <summary>
        /// LoadControlValues multiplies the mic bounds by 40, giving a knob range of 360 to 2400,
        /// which MicTrimGainToUserValue shows as 9.0 to 60.0.
        /// </summary>
        public const int MAX_MIC_TRIM = 60;
        public const int MIN_LINE_PRO_TRIM = -15;
        public const int MAX_LINE_PRO_TRIM = 36;
        public const int MIN_LINE_CONSUMER_TRIM = -27;
        public const int MAX_LINE_CONSUMER_TRIM = 24;        
        private const int FREQ_KNOB_SCALING = 30;
        private static readonly int[] calFreq = new int[] {100, 500, 1000, 2500, 5000};
        /// <summary>
        /// Logical-space bounds of all content; it starts empty and FitToCanvas does nothing while
        /// it stays empty.
        /// </summary>
        private Rectangle boundary = Rectangle.Empty;
        /// <summary>
        /// Single canvas region that owns, hit-tests and renders every trim control; all mouse
        /// input is forwarded to it in logical coordinates.
        /// </summary>
        private InputTrimPartition partition = new InputTrimPartition();
        private Font labelFontSm = new Font("Arial", 20, FontStyle.Bold);
        private Font labelFontLg = new Font("Arial", 24, FontStyle.Bold);        
        // Trim Controls
        internal PushButton trimMicInputTypeButton = new PushButton();
        internal PushButton trimLineInputTypeButton = new PushButton();
        internal PushButton trimSpeakerInputTypeButton = new PushButton();
        internal RotoryKnob trimGainKnob = new RotoryKnob();
        /// <summary>
        /// Button face images, filled once by LoadBitmapResources from embedded resources.
        /// </summary>
        private Bitmap linelevelPos4Bmp;
        private Bitmap linelevelNeg4Bmp;
        private Bitmap linelevelPos8Bmp;
        private Bitmap linelevelNeg10Bmp;
        private Bitmap speakerlevel25VrmsBmp;
        private Bitmap speakerlevel70VrmsBmp;
        private Bitmap speakerlevel100VrmsBmp;        
        // Display canvas navigation variables
        private Matrix gdiMatrix = new Matrix(1, 0, 0, 1, 0, 0);
        /// <summary>
        /// Idle forwards hover and clicks to the partition, Pan drags the view, and Adjust drags
        /// the control the partition reports as AdjustTarget.
        /// </summary>
        private enum eMouseState { Idle, Pan, Adjust };
        private eMouseState mouseState = eMouseState.Idle;
        /// <summary>
        /// Last pointer position in client coordinates; Pan mode turns the difference from the new
        /// position into an offset change.
        /// </summary>
        private Point lastClientMouseLocation;
        /// <summary>
        /// Client pixels per logical unit. It starts at 0 and FitToCanvas sets it on Load and
        /// Resize; ClientToLogical divides by it.
        /// </summary>
        private float pageScale;
        /// <summary>
        /// Client position of logical (0,0); a client point equals logical * pageScale +
        /// pageOffset.
        /// </summary>
        private PointF pageOffset = new PointF(0f, 0f);

        /// <summary>
        /// Wires the controls to the owner, so the owner's bitmaps and pens must exist before this
        /// form is built.
        /// </summary>
        public InputTrimForm(MainForm parent)
        {
            this.parent = parent;

            InitializeComponent();
            // MouseWheel is hooked here, since the designer code does not wire it.
            pbMain.MouseWheel += new MouseEventHandler(pbMain_MouseWheel);
            // Bitmaps must load first: BuildMixerControls adds them as button images, and the
            // fields would still be null otherwise.
            LoadBitmapResources();
            BuildMixerControls();
        }

        /// <summary>
        /// Reads seven bitmaps from the assembly's manifest resources by their full resource names.
        /// </summary>
        private void LoadBitmapResources()
        {
            Assembly a = this.GetType().Assembly;
            linelevelPos4Bmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.InputTrim4dBu.bmp"));
            linelevelNeg4Bmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.InputTrim4dBV.bmp"));
            linelevelPos8Bmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.InputTrim8dBu.bmp"));
            linelevelNeg10Bmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.InputTrim10dBv.bmp"));
            speakerlevel25VrmsBmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.SpeakerInput25Vrms.bmp"));
            speakerlevel70VrmsBmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.SpeakerInput70Vrms.bmp"));
            speakerlevel100VrmsBmp = 
                new Bitmap(a.GetManifestResourceStream("DORSALIN.Resources.SpeakerInput100Vrms.bmp"));
        }

        /// <summary>
        /// Configures the four controls, hides them all until LoadControlValues picks what to show,
        /// and lays them out on the partition.
        /// </summary>
        private void BuildMixerControls()
        {
            trimMicInputTypeButton.Name = "Trim Input Type Button";
            trimMicInputTypeButton.AddImage(linelevelPos4Bmp);
            trimMicInputTypeButton.AddImage(linelevelPos8Bmp);
            trimMicInputTypeButton.AddImage(linelevelNeg10Bmp);
            trimMicInputTypeButton.AddTile("+4 dBu");
            trimMicInputTypeButton.AddTile("+8 dBu");
            trimMicInputTypeButton.AddTile("-10 dBV");
            trimMicInputTypeButton.ItemString = "itype";
            // Values 0, 1 and 2 select the images and tiles in the order they were added: +4 dBu,
            // +8 dBu, -10 dBV. The channel's stored type is this value plus 1.
            trimMicInputTypeButton.SetRange(0, 2);
            trimMicInputTypeButton.InternalValue = 0;
            trimMicInputTypeButton.AdjustType = ControlAdjustType.Toggle;
            // All three type buttons report to TrimModeValueChanged rather than straight to the
            // owner.
            trimMicInputTypeButton.ValueChangeEvent += 
                new MixerControls.MixerControl.dValueChange(this.TrimModeValueChanged);
            trimMicInputTypeButton.Visible = false;

            trimLineInputTypeButton.Name = "Trim Input Type Button";
            trimLineInputTypeButton.AddImage(linelevelNeg10Bmp);
            trimLineInputTypeButton.AddImage(linelevelNeg4Bmp);
            trimLineInputTypeButton.AddTile("-10 dBV");
            trimLineInputTypeButton.AddTile("-4 dBV");
            trimLineInputTypeButton.ItemString = "itype";
            // Value 0 is -10 dBV and 1 is -4 dBV; for line channels the stored type equals this
            // value with no shift.
            trimLineInputTypeButton.SetRange(0, 1);
            trimLineInputTypeButton.InternalValue = 0;
            trimLineInputTypeButton.AdjustType = ControlAdjustType.Toggle;
            trimLineInputTypeButton.ValueChangeEvent += 
                new MixerControls.MixerControl.dValueChange(this.TrimModeValueChanged);
            trimLineInputTypeButton.Visible = false;

            trimSpeakerInputTypeButton.Name = "Trim Speaker Input Type Button";
            trimSpeakerInputTypeButton.AddImage(speakerlevel25VrmsBmp);
            trimSpeakerInputTypeButton.AddImage(speakerlevel70VrmsBmp);
            trimSpeakerInputTypeButton.AddImage(speakerlevel100VrmsBmp);
            trimSpeakerInputTypeButton.AddTile("25 Vrms");
            trimSpeakerInputTypeButton.AddTile("70 Vrms");
            trimSpeakerInputTypeButton.AddTile("100 Vrms");
            trimSpeakerInputTypeButton.ItemString = "itype";
            trimSpeakerInputTypeButton.SetRange(0, 2);
            trimSpeakerInputTypeButton.InternalValue = 0;
            trimSpeakerInputTypeButton.AdjustType = ControlAdjustType.Toggle;
            trimSpeakerInputTypeButton.ValueChangeEvent += 
                new MixerControls.MixerControl.dValueChange(this.TrimModeValueChanged);
            trimSpeakerInputTypeButton.Visible = false;

            trimGainKnob.Name = "Trim Gain";
            trimGainKnob.ItemString = "igain";
            trimGainKnob.AddImage(parent.inputKnobBmp);     
            trimGainKnob.TickAdjustPen = parent.InputTickAdjustPen;
            trimGainKnob.TickIdlePen = parent.InputTickIdlePen;
            trimGainKnob.GraticulePen = parent.graticulePen;
            // Starts with the pro range and translators; LoadControlValues and
            // TrimModeValueChanged replace both when the channel or mode changes.
            trimGainKnob.SetRange(-480, 480);
            trimGainKnob.InternalValue = 0;
            trimGainKnob.AdjustType = ControlAdjustType.Vertical;
            trimGainKnob.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);
            trimGainKnob.XlateToUserValue =
                new MixerControl.dXlateToUserValue(this.ProTrimGainToUserValue);
            trimGainKnob.XlateFromUserValue =
                new MixerControl.dXlateFromUserValue(this.ProTrimGainFromUserValue);
            trimGainKnob.XlateToDeviceValue =
                new MixerControl.dXlateToDeviceValue(this.ProTrimGainToDeviceValue);
            trimGainKnob.XlateFromDeviceValue =
                new MixerControl.dXlateFromDeviceValue(this.ProTrimGainFromDeviceValue);            
            // Gain changes go straight to the owner; only type changes pass through
            // TrimModeValueChanged.
            trimGainKnob.ValueChangeEvent +=
                new MixerControl.dValueChange(parent.ControlValueChanged);
            trimGainKnob.DoubleClickEvent += 
                new MixerControl.dDoubleClick(parent.LaunchValueEntryForm);
            // Placeholder; LoadControlValues sets every control's Index to the channel being
            // shown.
            trimGainKnob.Index = 0;
            trimGainKnob.Visible = false;
            
            partition.BgColor = parent.matrixBgBrush;
            partition.Location = new Point(0, 0);
            partition.Size = new Size(480, 500);
            int y = 100;            
            // The three type buttons share one spot at (240,100); LoadControlValues makes at most
            // one of them visible.
            partition.AddControl(trimMicInputTypeButton, 240, y);
            partition.AddControl(trimLineInputTypeButton, 240, y);
            partition.AddControl(trimSpeakerInputTypeButton, 240, y);
            y += 250;
            partition.AddControl(trimGainKnob, 240, y);
            partition.Visible = true;
            
            partition.RenderRequestEvent += 
                new MixerControls.CanvasPartition.dRenderRequest(parent.RenderRequest);
            // Union with the empty start value leaves the partition's own bounds, which
            // FitToCanvas then scales to the picture box.
            boundary = Rectangle.Union(boundary, partition.Boundary);
        }

        private void InputTrimForm_Load(object sender, EventArgs e)
        {              
            // Paste is offered only while the owner's copy buffer holds input-type settings.
            cmiPaste.Enabled = (parent.fxCopyBuffType == MainForm.eFxCopyBuffType.Input);
            FitToCanvas();             
        }
        
        /// <summary>
        /// True only when the form is visible and already shows the channel given by Index.
        /// </summary>
        internal bool Displayed(int Index)
        {
            bool displayed = false;
            // This may be called from another thread. Invoke reruns it on the UI thread, where
            // Visible and currentIndex are read; a form with no handle is not shown.
            if (this.InvokeRequired && this.IsHandleCreated)
            {
                MethodInvoker del = delegate()
                {
                    displayed = Displayed(Index);
                };
                this.Invoke(del);                
            }
            else if (this.Visible && (Index == currentIndex))
            {
                displayed = true;
            }
            return displayed;
        }

        internal void LoadControlValues(object sender, int[] trimValues, int[] trimTypes)
        {
            MixerControl mc = sender as MixerControl;
            // Every later index test reads this value, and the sender must be a MixerControl or
            // the cast leaves mc null.
            currentIndex = mc.Index;

            // Reflection visits non-public instance fields, which include the internal control
            // fields, and re-targets each field whose type derives directly from MixerControl to
            // the current channel.
            foreach (FieldInfo fi in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance ))
            {             
                if (fi.FieldType.BaseType == typeof(MixerControls.MixerControl))
                {
                     ((MixerControl)fi.GetValue(this)).Index = currentIndex; 
                }
            }

            // The static counter is raised for the whole batch of value loads below and lowered at
            // the end.
            MainForm.suppressOutgoingCommMessages++;
            trimMicInputTypeButton.Visible = false;
            trimLineInputTypeButton.Visible = false;
            trimSpeakerInputTypeButton.Visible = false;
            trimGainKnob.Visible = false;
            
            // Channels 2 and 3 have the selectable trim. Type 0 shows only the knob with mic
            // scaling, type 1 shows the button at +4 dBu with the pro knob, type 2 shows the
            // button at +8 dBu with no knob, and type 3 shows the button at -10 dBV with the
            // consumer knob.
            if ((currentIndex == 2) || (currentIndex == 3))
            {
                if (trimTypes[currentIndex] != 0)
                {
                    trimMicInputTypeButton.Visible = true;
                    // Stored types 1 to 3 map back to button values 0 to 2.
                    trimMicInputTypeButton.InternalValue = trimTypes[currentIndex] - 1;
                }
                if (trimTypes[currentIndex] != 2)
                {
                    if (trimTypes[currentIndex] == 0)
                    {                       
                        trimGainKnob.XlateToUserValue =
                            new MixerControl.dXlateToUserValue(this.MicTrimGainToUserValue);
                        trimGainKnob.XlateFromUserValue =
                            new MixerControl.dXlateFromUserValue(this.MicTrimGainFromUserValue);
                        trimGainKnob.XlateToDeviceValue =
                            new MixerControl.dXlateToDeviceValue(this.MicTrimGainToDeviceValue);
                        trimGainKnob.XlateFromDeviceValue =
                            new MixerControl.dXlateFromDeviceValue(this.MicTrimGainFromDeviceValue);
                        // The range is set after the translators, e.g. 9 * 40 = 360 to 60 * 40 =
                        // 2400.
                        trimGainKnob.SetRange(MIN_MIC_TRIM * 40, MAX_MIC_TRIM * 40);
                    }
                    else if (trimTypes[currentIndex] == 1)
                    {                       
                        trimGainKnob.XlateToUserValue =
                            new MixerControl.dXlateToUserValue(this.ProTrimGainToUserValue);
                        trimGainKnob.XlateFromUserValue =
                            new MixerControl.dXlateFromUserValue(this.ProTrimGainFromUserValue);
                        trimGainKnob.XlateToDeviceValue =
                            new MixerControl.dXlateToDeviceValue(this.ProTrimGainToDeviceValue);
                        trimGainKnob.XlateFromDeviceValue =
                            new MixerControl.dXlateFromDeviceValue(this.ProTrimGainFromDeviceValue);
                        trimGainKnob.SetRange(-480, 480);
                    }                    
                    else if (trimTypes[currentIndex] == 3)
                    {                       
                        trimGainKnob.XlateToUserValue =
                            new MixerControl.dXlateToUserValue(this.ConsumerTrimGainToUserValue);
                        trimGainKnob.XlateFromUserValue =
                            new MixerControl.dXlateFromUserValue(this.ConsumerTrimGainFromUserValue);
                        trimGainKnob.XlateToDeviceValue =
                            new MixerControl.dXlateToDeviceValue(this.ConsumerTrimGainToDeviceValue);
                        trimGainKnob.XlateFromDeviceValue =
                            new MixerControl.dXlateFromDeviceValue(this.ConsumerTrimGainFromDeviceValue);
                        // 1560 / 40 = 39, so the consumer knob spans -12 to +39 in user units.
                        trimGainKnob.SetRange(-480, 1560);
                    }
                    trimGainKnob.InternalValue = trimValues[currentIndex];
                    trimGainKnob.Visible = true;
                }
            }
            else if ((currentIndex == 4) || (currentIndex == 5))
            {
                // Channels 4 and 5 show only the line-level button and channel 6 only the speaker
                // button; any other index leaves all four controls hidden.
                trimLineInputTypeButton.Visible = true;
                trimLineInputTypeButton.InternalValue = trimTypes[currentIndex];
            }
            else if (currentIndex == 6)
            {
                trimSpeakerInputTypeButton.Visible = true;
                trimSpeakerInputTypeButton.InternalValue = trimTypes[currentIndex];
            }
            // Runs for every channel, including those whose knob stays hidden, so the knob always
            // holds the channel's stored gain.
            trimGainKnob.InternalValue = trimValues[currentIndex];       
            MainForm.suppressOutgoingCommMessages--;
        }

        /// <summary>
        /// Reverse of LoadControlValues: copies the visible controls back into the caller's arrays
        /// at the sender's index and leaves other indices untouched.
        /// </summary>
        internal void SaveControlValues(object sender, int[] trimValues, int[] trimTypes)
        {
            MixerControl mc = sender as MixerControl;
            currentIndex = mc.Index;
            if ((currentIndex == 2) || (currentIndex == 3))
            {
                // Type 0 (mic) has no button on screen, so it is kept; otherwise the button value
                // 0 to 2 is stored as 1 to 3.
                if (trimTypes[currentIndex] != 0)
                {
                    trimTypes[currentIndex] = trimMicInputTypeButton.InternalValue + 1;
                }
                trimValues[currentIndex] = trimGainKnob.InternalValue;
            }
            else if ((currentIndex == 4) || (currentIndex == 5))
            {
                trimTypes[currentIndex] = trimLineInputTypeButton.InternalValue;
                // Line and speaker channels have no gain here, so their stored gain is forced to
                // 0.
                trimValues[currentIndex] = 0;
            }
            else if (currentIndex == 6)
            {
                trimTypes[currentIndex] = trimSpeakerInputTypeButton.InternalValue;
                trimValues[currentIndex] = 0;
            }
        }

        private void InputTrimForm_VisibleChanged(object sender, EventArgs e)
        {
            // Repaints only when the form becomes visible, not when it is hidden.
            if (!Visible)
            {
                return;
            }
            pbMain.Invalidate();
        }

        /// <summary>
        /// Paints the partition in logical coordinates through the current zoom and pan.
        /// </summary>
        private void pbMain_Paint(object sender, PaintEventArgs pe)
        {
            gdiMatrix.Reset();
            // Translate then Scale, both prepended, map a logical point p to p * pageScale +
            // pageOffset, the same mapping as LogicalToClient.
            gdiMatrix.Translate(pageOffset.X, pageOffset.Y);
            gdiMatrix.Scale(pageScale, pageScale);
            pe.Graphics.Transform = gdiMatrix;
            pe.Graphics.SmoothingMode = parent.appState.GraphicsQuality;
            // The clip is converted to logical units, so the partition redraws only the exposed
            // area, the background pass first and the overlay pass over it.
            Rectangle pr = ClientToLogical(pe.ClipRectangle);
            partition.Render(pe.Graphics, pr, (int)ePass.Background);
            partition.Render(pe.Graphics, pr, (int)ePass.Overlay);
        }

        private void pbMain_Resize(object sender, EventArgs e)
        {
            FitToCanvas();
            pbMain.Invalidate();
        }

        private void pbMain_MouseEnter(object sender, EventArgs e)
        {
            // Taking focus on entry lets this control receive MouseWheel events, which go to the
            // focused control.
            if (!pbMain.Focused)
            {
                pbMain.Focus();
            }
            lastClientMouseLocation = PointToClient(Control.MousePosition);
        }

        /// <summary>
        /// Gives the partition a left-button release at the last position seen, because no real
        /// MouseUp may arrive over this control; mouseState itself is left unchanged.
        /// </summary>
        private void pbMain_MouseLeave(object sender, EventArgs e)
        {
            Point p = ClientToLogical(lastClientMouseLocation);
            MouseEventArgs me = 
                new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            partition.OnMouseUp(p, me);
        }

        private void pbMain_MouseWheel(object sender, MouseEventArgs e)
        {
            // Captured before pageScale changes, so that logical point stays under the cursor
            // after the zoom.
            Point clp = ClientToLogical(e.Location);
            // Zooms only with no modifier or with Ctrl alone; a plain notch scales by 0.875 and a
            // Ctrl notch by the finer 0.9375.
            if (ModifierKeys == Keys.None || ModifierKeys == Keys.Control)
            {
                if (e.Delta < 0)
                {
                    // Limits are checked before the step, so the scale can pass them slightly,
                    // e.g. 1.9 / 0.875 ≈ 2.17.
                    if (pageScale > 0.1F)
                    {
                        if (ModifierKeys == Keys.Control) pageScale *= 0.9375F;
                        else pageScale *= 0.875F;
                    }
                }
                else
                {
                    if (pageScale < 2)
                    {
                        if (ModifierKeys == Keys.Control) pageScale /= 0.9375F;
                        else pageScale /= 0.875F;
                    }
                }
                // After a plain step a scale within 8% of 1 snaps to exactly 1, e.g. 0.95 → 1.0;
                // Ctrl's finer steps do not snap, so they can leave 1.
                if (ModifierKeys != Keys.Control && pageScale >= 0.92F && pageScale <= 1.08F) pageScale = 1.0f;
                // Recomputes the offset from the saved logical point, e.g. cursor (100,100) over
                // logical (200,200) at scale 0.4375 gives offset (12.5,12.5).
                pageOffset = PageOffsetFromCL(e.Location, clp);
                pbMain.Invalidate();
            }
        }

        /// <summary>
        /// Acts only when Idle, so extra buttons pressed during a pan or drag are ignored.
        /// </summary>
        private void pbMain_MouseDown(object sender, MouseEventArgs e)
        {
            Point p = ClientToLogical(e.Location);
            switch (mouseState)
            {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right)
                    {
                        if (partition.Contains(p))
                        {
                            // A right press is forwarded to the partition but changes no state;
                            // the context menu appears on release.
                            partition.OnMouseDown(p, e);
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {                        
                        if (partition.Contains(p))
                        {
                            partition.OnMouseDown(p, e);
                            if (partition.AdjustTarget != null)
                            {
                                mouseState = eMouseState.Adjust;
                                if ((partition.AdjustTarget as RotoryKnob) != null)
                                {
                                    // Ctrl at press time sets the knob's mouse multiplier to 1 for
                                    // this drag.
                                    if (ModifierKeys == Keys.Control) 
                                        (partition.AdjustTarget as RotoryKnob).MouseMultiplier = 1;
                                }
                            }
                        }
                        // A left press that did not start an adjustment, including one outside the
                        // partition, starts a pan instead.
                        if (mouseState != eMouseState.Adjust)
                        {
                            Cursor = parent.panCursor;
                            // Confines the pointer to the form's client area, in screen
                            // coordinates, for the whole pan; MouseUp releases it.
                            Cursor.Clip = RectangleToScreen(this.ClientRectangle);
                            mouseState = eMouseState.Pan;
                        }
                    }
                    break;

                case eMouseState.Adjust:
                case eMouseState.Pan:
                    break;                
            }
        }

        private void pbMain_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = ClientToLogical(e.Location);
            switch (mouseState)
            {
                case eMouseState.Idle:
                    // Clears the status bar first, so it goes blank once the pointer is over no
                    // control.
                    stsControlName.Text = "";
                    stsControlValue.Text = "";
                    if (partition.Contains(p))
                    {
                        partition.OnMouseMove(p);
                        if (partition.MouseOverTarget != null)
                        {
                            stsControlName.Text = partition.MouseOverTarget.Name;
                            stsControlValue.Text = partition.MouseOverTarget.ToString();
                        }
                    }                   
                    break;

                case eMouseState.Pan:
                    // Panning adds raw client deltas to the offset, so content follows the pointer
                    // pixel for pixel at any zoom.
                    pageOffset.X += e.Location.X - lastClientMouseLocation.X;
                    pageOffset.Y += e.Location.Y - lastClientMouseLocation.Y;
                    pbMain.Invalidate();
                    break;

                case eMouseState.Adjust:
                    stsControlValue.Text = "";
                    if (partition.AdjustTarget != null)
                    {
                        partition.OnMouseMove(p);
                        stsControlValue.Text = partition.AdjustTarget.ToString();
                    }
                    break;                
            }
            // Updated on every move in every state, which keeps the Pan deltas one move apart.
            lastClientMouseLocation = e.Location;
        }

        private void pbMain_MouseUp(object sender, MouseEventArgs e)
        {
            Point p = ClientToLogical(e.Location);
            switch (mouseState)
            {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right)
                    {
                        // A right release while Idle opens the copy/paste menu at the pointer.
                        contextMenu.Show(this.PointToScreen(e.Location));
                    }
                    break;
                
                case eMouseState.Pan:
                    // Restores the cursor and removes the clip set when the pan began.
                    Cursor = Cursors.Default;
                    Cursor.Clip = Rectangle.Empty;
                    pbMain.Invalidate();
                    mouseState = eMouseState.Idle;
                    break;

                case eMouseState.Adjust:
                    // Only a left release ends an adjustment, so a right click during a drag does
                    // not end it.
                    if (e.Button == MouseButtons.Left)
                    {
                        partition.OnMouseUp(p, e);
                        mouseState = eMouseState.Idle;
                    }
                    break;
            }
        }

        private void pbMain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point p = ClientToLogical(e.Location);
            // The status name is empty only when the last Idle move was over no control, so a
            // double-click there refits the view.
            if (stsControlName.Text == "")
            {
                FitToCanvas();
                return;
            }
            if (partition.Contains(p))
            {
                partition.OnDoubleClick(p, e);
            }
        }

        /// <summary>
        /// Inverse of LogicalToClient, with + 0.5 before truncation to round, e.g. scale 0.5 and
        /// offset (0,25) map client (100,75) to logical (200,100).
        /// </summary>
        public Point ClientToLogical(Point client)
        {
            return new Point((int)((client.X - pageOffset.X) / pageScale + 0.5f),
                             (int)((client.Y - pageOffset.Y) / pageScale + 0.5f));
        }

        public Rectangle ClientToLogical(Rectangle client)
        {
            Point pa = ClientToLogical(new Point(client.Left, client.Top));
            Point pb = ClientToLogical(new Point(client.Right, client.Bottom));
            // The corners are converted separately and the size is taken between them plus one.
            return new Rectangle(pa.X, pa.Y, pb.X - pa.X + 1, pb.Y - pa.Y + 1);
        }

        public Point LogicalToClient(Point logical)
        {
            return new Point((int)(logical.X * pageScale + pageOffset.X + 0.5), 
                (int)(logical.Y * pageScale + pageOffset.Y + 0.5));
        }

        public Rectangle LogicalToClient(Rectangle logical)
        {
            Point pa = LogicalToClient(new Point(logical.Left, logical.Top));
            Point pb = LogicalToClient(new Point(logical.Right, logical.Bottom));
            return new Rectangle(pa.X, pa.Y, pb.X - pa.X + 1, pb.Y - pa.Y + 1);
        }

        /// <summary>
        /// Solves client = logical * pageScale + offset for the offset, which pins that logical
        /// point to that client point.
        /// </summary>
        public PointF PageOffsetFromCL(Point client, Point logical)
        {
            return new PointF(client.X - logical.X * pageScale, 
                client.Y - logical.Y * pageScale);
        }

        /// <summary>
        /// Converts both points before subtracting, so the rounding of each point is included in
        /// the delta.
        /// </summary>
        public Size ClientDeltaToLogicalDelta(Point a, Point b)
        {
            a = ClientToLogical(a);
            b = ClientToLogical(b);
            return new Size(b.X - a.X, b.Y - a.Y);
        }

        /// <summary>
        /// Handles a type button change. Channels 2 and 3 switch the knob's scaling and tell the
        /// device; other channels pass the change to the owner.
        /// </summary>
        internal void TrimModeValueChanged(MixerControl sender)
        {
            MixerControl mc = sender as MixerControl;
            currentIndex = mc.Index;
            if ((currentIndex == 2) || (currentIndex == 3))
            {
                trimGainKnob.Visible = false;
                // Button value 0 (+4 dBu) uses pro scaling, 2 (-10 dBV) uses consumer scaling, and
                // 1 (+8 dBu) keeps the knob hidden with its translators left as they were.
                switch (mc.InternalValue)
                {
                    case 0: 
                        trimGainKnob.XlateToUserValue =
                             new MixerControl.dXlateToUserValue(ProTrimGainToUserValue);
                         trimGainKnob.XlateFromUserValue =
                             new MixerControl.dXlateFromUserValue(ProTrimGainFromUserValue);
                         trimGainKnob.XlateToDeviceValue =
                             new MixerControl.dXlateToDeviceValue(ProTrimGainToDeviceValue);
                         trimGainKnob.XlateFromDeviceValue =
                             new MixerControl.dXlateFromDeviceValue(ProTrimGainFromDeviceValue);
                         trimGainKnob.SetRange(-480, 480); 
                         break;
                    case 1: 
                        break;
                    case 2: 
                        trimGainKnob.XlateToUserValue =
                             new MixerControl.dXlateToUserValue(ConsumerTrimGainToUserValue);
                         trimGainKnob.XlateFromUserValue =
                             new MixerControl.dXlateFromUserValue(ConsumerTrimGainFromUserValue);
                         trimGainKnob.XlateToDeviceValue =
                             new MixerControl.dXlateToDeviceValue(ConsumerTrimGainToDeviceValue);
                         trimGainKnob.XlateFromDeviceValue =
                             new MixerControl.dXlateFromDeviceValue(ConsumerTrimGainFromDeviceValue);
                         trimGainKnob.SetRange(-480, 1560); 
                         break;
                }
                // After a mode change the gain resets to 0, which shows as 0.0 under either
                // scaling.
                if (mc.InternalValue != 1)
                {
                    trimGainKnob.InternalValue = 0;
                    trimGainKnob.Visible = true;
                }
                // Sends the channel as a hex string of Index + 1, e.g. Index 2 gives "3", with the
                // button's DeviceValue plus one.
                parent.ampInterface.SetCommand(
                    (sender.Index + 1).ToString("X"), "itype", sender.DeviceValue + 1);
            }
            else
            {
                parent.ControlValueChanged(sender);
            }
            pbMain.Invalidate();
        }

        /// <summary>
        /// Snaps to 3 dB steps of 120 internal units and shows units / 40. Convert.ToInt32 rounds
        /// halves to even, e.g. 540 / 120 = 4.5 → 4 → 480 → "12.0", while 500 → 4.17 → 480 →
        /// "12.0".
        /// </summary>
        private string MicTrimGainToUserValue(int ival)
        {
            if (Math.Abs(ival) % 120 != 0)
            {
                ival = (Convert.ToInt32((Convert.ToDouble(ival) / 120)) * 120);
            }
            // ival is already a multiple of 120, so the integer division by 40 is exact.
            return ((double)(ival / 40)).ToString("0.0");
        }

        /// <summary>
        /// Parses user text and multiplies by 40, truncating, e.g. "12" gives 480; only a parse
        /// failure reaches the catch.
        /// </summary>
        private int MicTrimGainFromUserValue(string uval)
        {
            try
            {
                double dbl = Convert.ToDouble(uval);
                return (int)(dbl * 40);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is +9 to +60");
            }
        }
        
        /// <summary>
        /// Goes through the rounded user string, so the device receives whole dB, e.g. 500 → "12.0"
        /// → 12.
        /// </summary>
        internal int MicTrimGainToDeviceValue(int input)
        {
            string uval = MicTrimGainToUserValue(input);
            double dval = Convert.ToDouble(uval);
            return (int)(dval);
        }

        /// <summary>
        /// Device dB times 40, e.g. 12 gives 480, a multiple of 120 that converts back unchanged.
        /// </summary>
        internal int MicTrimGainFromDeviceValue(int ival)
        {
            double dval = Convert.ToDouble(ival);
            return (int)(dval * 20 * 2);
        }

        /// <summary>
        /// Pro scaling uses 80 units per dB with 240-unit steps, e.g. 360 / 240 = 1.5 rounds to 2 →
        /// 480 → "6.0", and -480 gives "-6.0".
        /// </summary>
        private string ProTrimGainToUserValue(int ival) 
        {
            if (Math.Abs(ival) % 240 != 0)
            {
                ival = (Convert.ToInt32((Convert.ToDouble(ival) / 240)) * 240);
            }
            return ((double)(ival / 80)).ToString("0.0");
        }

        /// <summary>
        /// Multiplies the parsed text by 80, e.g. "-3" gives -240; only a parse failure reaches the
        /// catch.
        /// </summary>
        private int ProTrimGainFromUserValue(string uval) 
        {
            try
            {
                double dbl = Convert.ToDouble(uval);
                return (int)(dbl * 80);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is -6 to +6");
            }
        }
        
        /// <summary>
        /// Whole pro dB for the device, e.g. 240 → "3.0" → 3.
        /// </summary>
        internal int ProTrimGainToDeviceValue(int input)
        {
            string uval = ProTrimGainToUserValue(input);
            double dval = Convert.ToDouble(uval);
            return (int)(dval);
        }

        /// <summary>
        /// Device dB times 80, e.g. 6 gives 480, the top of the pro knob range.
        /// </summary>
        internal int ProTrimGainFromDeviceValue(int ival)
        {
            double dval = Convert.ToDouble(ival);
            return (int)(dval * 40 * 2);
        }

        /// <summary>
        /// Same step and scale as the mic mapping, applied to the -480 to 1560 consumer range, so
        /// it shows -12.0 to 39.0.
        /// </summary>
        private string ConsumerTrimGainToUserValue(int ival) 
        {
            if (Math.Abs(ival) % 120 != 0)
            {
                ival = (Convert.ToInt32((Convert.ToDouble(ival) / 120)) * 120);
            }
            return ((double)(ival / 40)).ToString("0.0");
        }

        private int ConsumerTrimGainFromUserValue(string uval) 
        {
            try
            {
                double dbl = Convert.ToDouble(uval);
                return (int)(dbl * 40);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is -12 to +39");
            }
        }

        /// <summary>
        /// Whole consumer dB for the device, e.g. 1560 → "39.0" → 39.
        /// </summary>
        internal int ConsumerTrimGainToDeviceValue(int input)
        {
            string uval = ConsumerTrimGainToUserValue(input);
            double dval = Convert.ToDouble(uval);
            return (int)(dval);
        }

        /// <summary>
        /// Device dB times 40, e.g. -12 gives -480.
        /// </summary>
        internal int ConsumerTrimGainFromDeviceValue(int ival)
        {
            double dval = Convert.ToDouble(ival);
            return (int)(dval * 20 * 2);
        }
        
        /// <summary>
        /// Chooses the largest scale at which the whole boundary fits pbMain and centres it along
        /// the other axis.
        /// </summary>
        public void FitToCanvas()
        {
            if (boundary.IsEmpty)
            {
                return;
            }
            float hRatio = (float)pbMain.ClientRectangle.Width / boundary.Width;
            float vRatio = (float)pbMain.ClientRectangle.Height / boundary.Height;
            // The smaller ratio wins, e.g. a 240x300 box with a 480x500 boundary gives 0.5 against
            // 0.6, so scale 0.5 and Y offset (300 - 250) / 2 = 25.
            if (hRatio < vRatio)
            {
                pageOffset.X = 0;
                pageOffset.Y = (pbMain.ClientRectangle.Height - boundary.Height * hRatio) / 2.0f;
                pageScale = hRatio;
            }
            else
            {
                pageOffset.Y = 0;
                pageOffset.X = (pbMain.ClientRectangle.Width - boundary.Width * vRatio) / 2.0f;
                pageScale = vRatio;
            }
            pbMain.Invalidate();
        }
    }
}
