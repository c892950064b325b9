/*
 * Shows and edits the output effect settings of one FX channel: equalizer frequency and gain,
 * automatic gain control with three presets, high and low pass filters, and delay.
 * BuildMixerControls gives each knob delegates that convert among its internal position, the text
 * shown to the user and the value sent to the device, then places all controls on one partition in
 * logical coordinates. LoadControlValues copies a stored FxControlValues record, or the copy
 * buffer, into the controls and decides which ones are visible for the channel and loop mode, and
 * SaveControlValues writes them back. Painting, hit tests and mouse handling go through pageScale
 * and pageOffset, which map logical coordinates to picture box pixels and change with wheel zoom,
 * drag panning and FitToCanvas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using RWey.Utilities.Extensions;
using MixerControls;

namespace FenviVio
{
    public class OutputFxEditorForm : Form
    {
        /// <summary>
        /// Owner form that supplies pens, bitmaps, cursors, the mode buttons, the copy buffer and
        /// the handlers that receive value changes.
        /// </summary>
        private MainForm parent;
        /// <summary>
        /// Logical extent of the partition, set at the end of BuildMixerControls; FitToCanvas does
        /// nothing while it is still empty.
        /// </summary>
        private Rectangle boundary = Rectangle.Empty;
        /// <summary>
        /// Zero-based index of the FX channel being edited; the partition and the device see it as
        /// index plus one.
        /// </summary>
        private int currentFxIndex;
        /// <summary>
        /// Set on mouse down and returned to Idle on mouse up; it decides how move and up events
        /// are handled.
        /// </summary>
        private eMouseState mouseState;
        /// <summary>
        /// Client position of the previous mouse event, kept so panning can add the movement since
        /// then to pageOffset.
        /// </summary>
        private Point lastClientMouseLocation;
        private OutputFxPartiion partition = new OutputFxPartiion();
        private Font labelFontSm = new Font("Arial", 20.0f, FontStyle.Bold);
        private Font labelFontLg = new Font("Arial", 24.0f, FontStyle.Bold);
        /// <summary>
        /// Reused by every paint, which resets it and then applies the current offset and scale.
        /// </summary>
        private Matrix gdiMatrix = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f);
        /// <summary>
        /// With pageOffset this defines client = logical * pageScale + pageOffset, the mapping used
        /// by every conversion below.
        /// </summary>
        private float pageScale;
        private PointF pageOffset;

        /// <summary>
        /// Centre frequencies in hertz for the three swept EQ bands. A knob position divided by 20
        /// indexes this table, so the 31 entries give positions 0 to 600; position 260, for
        /// example, selects index 13, which is 400 Hz.
        /// </summary>
        private static readonly int[] eqFreq = new int[] {20, 25, 32, 40, 50, 63, 80, 100,
            125, 160, 200, 250, 315, 400, 500, 630, 800, 1000,
            1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000,
            10000, 12500, 16000, 20000};

        /// <summary>
        /// Custom, Music and Voice sit at indexes 0, 1 and 2, and PresetsChanged makes them act as
        /// a radio group.
        /// </summary>
        internal PushButton[] presetButtons;
        internal RotoryKnob eqFreqBaseKnob = new RotoryKnob();
        internal RotoryKnob eqFreqMidKnob = new RotoryKnob();
        internal RotoryKnob eqFreqTrebleKnob = new RotoryKnob();
        internal RotoryKnob eqFreqMetalCompKnob = new RotoryKnob();
        internal RotoryKnob eqGainBaseKnob = new RotoryKnob();
        internal RotoryKnob eqGainMidKnob = new RotoryKnob();
        internal RotoryKnob eqGainTrebleKnob = new RotoryKnob();
        internal RotoryKnob eqGainMetalCompKnob = new RotoryKnob();
        internal RotoryKnob agcAmountKnob = new RotoryKnob();
        internal RotoryKnob agcHoldKnob = new RotoryKnob();
        internal RotoryKnob agcAttackKnob = new RotoryKnob();
        internal RotoryKnob agcReleaseKnob = new RotoryKnob();
        private Bitmap presetCustomOnBmp;
        private Bitmap presetCustomOffBmp;
        private Bitmap presetMusicOnBmp;
        private Bitmap presetMusicOffBmp;
        private Bitmap presetVoiceOnBmp;
        private Bitmap presetVoiceOffBmp;
        internal PushButton filterHighPassButton = new PushButton();
        private Bitmap fxHiPassOffBmp;
        private Bitmap fxHiPassFreq1Bmp;
        private Bitmap fxHiPassFreq2Bmp;
        private Bitmap fxHiPassFreq3Bmp;
        private Bitmap fxHiPassFreq4Bmp;
        internal PushButton filterLowPassButton = new PushButton();
        private Bitmap fxLowPassOffBmp;
        private Bitmap fxLowPassFreq1Bmp;
        private Bitmap fxLowPassFreq2Bmp;
        private Bitmap fxLowPassFreq3Bmp;
        internal RotoryKnob delayKnob = new RotoryKnob();
        private System.ComponentModel.IContainer components;
        private StatusStrip ssMain;
        internal ToolStripStatusLabel stsControlName;
        internal ToolStripStatusLabel stsControlValue;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem cmiCopy;
        private ToolStripMenuItem cmiPaste;
        internal PictureBox pbMain;
        /// <summary>
        /// Adjust means a control accepted the press and receives the moves; Pan means a drag moves
        /// the view.
        /// </summary>
        private enum eMouseState
        {
            Idle,
            Pan,
            Adjust
        }

        /// <summary>
        /// The order matters: the bitmaps must be loaded before BuildMixerControls hands them to
        /// the buttons. MouseWheel is attached here because the designer code below does not wire
        /// it.
        /// </summary>
        public OutputFxEditorForm(MainForm parent)
        {
            this.parent = parent;
            InitializeComponent();
            pbMain.MouseWheel += new MouseEventHandler(pbMain_MouseWheel);
            LoadBitmapResources();
            BuildMixerControls();
        }

        /// <summary>
        /// Each bitmap is read once from a stream embedded in the assembly under the given manifest
        /// name.
        /// </summary>
        private void LoadBitmapResources()
        {
            Assembly asm = this.GetType().Assembly;
            this.presetCustomOnBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.PresetCustomOn.bmp"));
            this.presetCustomOffBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.PresetCustomOff.bmp"));
            this.presetMusicOnBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.PresetMusicOn.bmp"));
            this.presetMusicOffBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.PresetMusicOff.bmp"));
            this.presetVoiceOnBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.PresetVoiceOn.bmp"));
            this.presetVoiceOffBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.PresetVoiceOff.bmp"));
            this.fxHiPassOffBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxInHpFilterOff.bmp"));
            this.fxHiPassFreq1Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxInOutHpFilter31.bmp"));
            this.fxHiPassFreq2Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxInOutHpFilter62.bmp"));
            this.fxHiPassFreq3Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxInOutHpFilter125.bmp"));
            this.fxHiPassFreq4Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxInOutHpFilter500.bmp"));
            this.fxLowPassOffBmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxInHpFilterOff.bmp"));
            this.fxLowPassFreq1Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxOutLpFilter16K.bmp"));
            this.fxLowPassFreq2Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxOutLpFilter8K.bmp"));
            this.fxLowPassFreq3Bmp = new Bitmap(asm.GetManifestResourceStream("DORSALIN.Resources.FxOutLpFilter6p3K.bmp"));
        }

        /// <summary>
        /// Configures every control and lays them out on the partition. A reflection pass first
        /// gives every RotoryKnob field the shared look and parent handlers, plus EQ conversions
        /// chosen by field name. The explicit setup after it overrides the metal comp knobs, whose
        /// names also contain "eqFreq" or "eqGain", and adds the AGC and delay conversions.
        /// </summary>
        private void BuildMixerControls()
        {
            // Internal fields count as non-public to reflection, so every knob field is found by
            // this query.
            foreach (FieldInfo i in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (i.FieldType != typeof(RotoryKnob)) continue;
                // rk is declared inside the loop body, so each delegate below captures its own
                // knob.
                RotoryKnob rk = (RotoryKnob)i.GetValue(this);
                if (i.Name.Contains("eqFreq"))
                {
                    // 30 steps of 20 positions each, one step per eqFreq entry.
                    rk.SetRange(0, (eqFreq.Length - 1) * 20);
                    rk.XlateToUserValue = EqFreqToUserValue;
                    rk.XlateFromUserValue = EqFreqFromUserValue;
                    // Integer division floors a position that lies between steps to the lower
                    // entry, so 259 gives index 12, which is 315 Hz.
                    rk.XlateToDeviceValue = delegate(int ival)
                    { return eqFreq[ival / 20]; };
                    rk.XlateFromDeviceValue = EqFreqFromDeviceValue;
                }
                if (i.Name.Contains("eqGain"))
                {
                    // Positions from -480 to 480, with 40 positions per dB.
                    rk.SetRange(-12 * (20 * 2), 12 * (20 * 2));
                    rk.XlateToUserValue = delegate(int ival)
                    { return (ival / 20 / 2.0).ToString("0.0"); };
                    rk.XlateFromUserValue = EqGainFromUserValue;
                    // The device value is in tenths of a dB, in half-dB steps: position 110 shows
                    // as 110 / 20 = 5, then 5 / 2.0 = 2.5, and sends 2.5 * 2 = 5, times 5 = 25.
                    rk.XlateToDeviceValue =	delegate(int ival)
                    { return (int)(Convert.ToDouble(rk.XlateToUserValue(ival)) * 2) * 5; };
                    rk.XlateFromDeviceValue = EqGainFromDeviceValue;
                }
                // Every knob, EQ or not, gets the parent's input knob image and pens, and sends
                // value changes and double clicks to the parent's handlers.
                rk.AddImage(this.parent.inputKnobBmp);
                rk.TickAdjustPen = parent.InputTickAdjustPen;
                rk.TickIdlePen = this.parent.InputTickIdlePen;
                rk.GraticulePen = this.parent.graticulePen;
                // Starts at position 0; LoadControlValues later sets the stored values.
                rk.InternalValue = 0;
                rk.AdjustType = ControlAdjustType.Vertical;
                rk.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);
                rk.ValueChangeEvent += new MixerControl.dValueChange(this.parent.ControlValueChanged);
                rk.DoubleClickEvent += new MixerControl.dDoubleClick(this.parent.LaunchValueEntryForm);
            }

            // Name is what the status bar shows on hover; ItemString is the item key carried by
            // the control, as PresetsChanged passes its own buttons' key to the device interface.
            this.eqFreqBaseKnob.Name = "Bass Freq";
            this.eqFreqBaseKnob.ItemString = "oeqfb";
            this.eqFreqMidKnob.Name = "Mid Freq";
            this.eqFreqMidKnob.ItemString = "oeqf1";
            this.eqFreqTrebleKnob.Name = "Treble Freq";
            this.eqFreqTrebleKnob.ItemString = "oeqft";
            this.eqFreqMetalCompKnob.Name = "Metal Comp Freq";
            this.eqFreqMetalCompKnob.ItemString = "oeqfmc";
            // Metal comp frequency moves in 500 Hz steps from 1000: position 800 is 16 steps, so
            // 16 * 500 + 1000 = 9000 Hz, and EqFreqMcFromDeviceValue maps 9000 back to (9000 -
            // 1000) / 10 = 800.
            this.eqFreqMetalCompKnob.SetRange(0, 800);
            this.eqFreqMetalCompKnob.XlateToUserValue = delegate(int ival)
            { return ((ival / 50) * 500 + 1000).ToString(); };
            this.eqFreqMetalCompKnob.XlateFromUserValue = EqFreqMcFromUserValue;
            this.eqFreqMetalCompKnob.XlateToDeviceValue = delegate(int ival)
            { return (ival / 50) * 500 + 1000; };
            this.eqFreqMetalCompKnob.XlateFromDeviceValue = EqFreqMcFromDeviceValue;

            this.eqGainBaseKnob.Name = "Bass Gain";
            this.eqGainBaseKnob.ItemString = "oeqb";
            this.eqGainMidKnob.Name = "Mid Gain";
            this.eqGainMidKnob.ItemString = "oeq1";
            this.eqGainTrebleKnob.Name = "Treble Gain";
            this.eqGainTrebleKnob.ItemString = "oeqt";
            this.eqGainMetalCompKnob.Name = "Metal Comp Gain";
            this.eqGainMetalCompKnob.ItemString = "oeqmc";
            // Metal comp gain only spans 0 to 12 dB, with 80 positions per dB: 960 / 40 = 24, then
            // / 2.0 = 12.0 shown and 120 sent.
            this.eqGainMetalCompKnob.SetRange(0, 960);
            this.eqGainMetalCompKnob.XlateToUserValue = delegate(int ival)
            { return (ival / 40 / 2.0).ToString("0.0"); };
            this.eqGainMetalCompKnob.XlateFromUserValue = EqGainMcFromUserValue;
            this.eqGainMetalCompKnob.XlateToDeviceValue = delegate(int ival)
            { return (int)(Convert.ToDouble(this.eqGainMetalCompKnob.XlateToUserValue(ival)) * 2) * 5; };
            this.eqGainMetalCompKnob.XlateFromDeviceValue = EqGainMcFromDeviceValue;

            this.agcAmountKnob.Name = "AGC Amount";
            // Shown as 0 to 10, one unit per 100 positions.
            this.agcAmountKnob.SetRange(0, 1000);
            this.agcAmountKnob.XlateToUserValue = delegate(int ival)
            { return (ival / 100).ToString(); };
            this.agcAmountKnob.XlateFromUserValue = AgcAmountFromUserValue;
            this.agcAmountKnob.XlateToDeviceValue = delegate(int ival)
            { return ival / 100; };
            this.agcAmountKnob.XlateFromDeviceValue = AgcAmountFromDeviceValue;
            this.agcAmountKnob.ItemString = "oagcamt";

            this.agcHoldKnob.Name = "Hold seconds";
            // Shown as 1 to 180 seconds, one second per 10 positions.
            this.agcHoldKnob.SetRange(10, 1800);
            this.agcHoldKnob.XlateToUserValue = delegate(int ival)
            { return (ival / 10).ToString(); };
            this.agcHoldKnob.XlateFromUserValue = AgcHoldFromUserValue;
            this.agcHoldKnob.XlateToDeviceValue = delegate(int ival)
            { return ival / 10; };
            this.agcHoldKnob.XlateFromDeviceValue = AgcHoldFromDeviceValue;
            this.agcHoldKnob.ItemString = "oagchld";

            this.agcAttackKnob.Name = "Attack dB/mS";
            // Shown as 0.1 to 1.5 and sent as 1 to 15: position 500 shows 5 / 10.0 = 0.5 and sends
            // 5.
            this.agcAttackKnob.SetRange(100, 1500);
            this.agcAttackKnob.XlateToUserValue = delegate(int ival)
            { return (ival / 100 / 10.0).ToString("0.0"); };
            this.agcAttackKnob.XlateFromUserValue = AgcAttackFromUserValue;
            this.agcAttackKnob.XlateToDeviceValue = delegate(int ival)
            { return (int)(Convert.ToDouble(this.agcAttackKnob.XlateToUserValue(ival)) * 10); };
            this.agcAttackKnob.XlateFromDeviceValue = AgcAttackFromDeviceValue;
            this.agcAttackKnob.ItemString = "oagcatt";

            this.agcReleaseKnob.Name = "Release dB/sec";
            // Shown as 0.5 to 3.5 in half steps and sent as 1 to 7: position 300 shows 3 / 2.0 =
            // 1.5 and sends 3.
            this.agcReleaseKnob.SetRange(100, 700);
            this.agcReleaseKnob.XlateToUserValue = delegate(int ival)
            { return (ival / 100 / 2.0).ToString("0.0"); };
            this.agcReleaseKnob.XlateFromUserValue = AgcReleaseFromUserValue;
            this.agcReleaseKnob.XlateToDeviceValue = delegate(int ival)
            { return (int)(Convert.ToDouble(this.agcReleaseKnob.XlateToUserValue(ival)) * 2); };
            this.agcReleaseKnob.XlateFromDeviceValue = AgcReleaseFromDeviceValue;
            this.agcReleaseKnob.ItemString = "oagcrel";

            // Each button's Index equals its slot in this array, which PresetsChanged and
            // SaveControlValues both rely on.
            this.presetButtons = new PushButton[3];

            PushButton pb;
            pb = new PushButton();
            pb.Index = 0;
            pb.AddImage(presetCustomOffBmp);
            pb.AddImage(presetCustomOnBmp);
            pb.AddTile("OFF");
            pb.AddTile("ON");
            pb.SetRange(0, 1);
            pb.AdjustType = ControlAdjustType.Toggle;
            pb.ItemString = "oagcpreset";
            pb.InternalValue = 0;
            pb.Name = "Custom Preset";
            pb.ValueChangeEvent += new MixerControl.dValueChange(this.PresetsChanged);
            this.presetButtons[0] = pb;

            pb = new PushButton();
            pb.Index = 1;
            pb.AddImage(presetMusicOffBmp);
            pb.AddImage(presetMusicOnBmp);
            pb.AddTile("OFF");
            pb.AddTile("ON");
            pb.SetRange(0, 1);
            pb.AdjustType = ControlAdjustType.Toggle;
            pb.ItemString = "oagcpreset";
            pb.InternalValue = 0;
            pb.Name = "Music Preset";
            pb.ValueChangeEvent += new MixerControl.dValueChange(this.PresetsChanged);
            this.presetButtons[1] = pb;

            pb = new PushButton();
            pb.Index = 2;
            pb.AddImage(presetVoiceOffBmp);
            pb.AddImage(presetVoiceOnBmp);
            pb.AddTile("OFF");
            pb.AddTile("ON");
            pb.SetRange(0, 1);
            pb.AdjustType = ControlAdjustType.Toggle;
            pb.ItemString = "oagcpreset";
            // Voice is the only preset that starts switched on.
            pb.InternalValue = 1;
            pb.Name = "Voice Preset";
            pb.ValueChangeEvent += new MixerControl.dValueChange(this.PresetsChanged);
            this.presetButtons[2] = pb;

            this.filterHighPassButton.Name = "High Pass Filter";
            this.filterHighPassButton.AddImage(fxHiPassOffBmp);
            this.filterHighPassButton.AddImage(fxHiPassFreq1Bmp);
            this.filterHighPassButton.AddImage(fxHiPassFreq2Bmp);
            this.filterHighPassButton.AddImage(fxHiPassFreq3Bmp);
            this.filterHighPassButton.AddImage(fxHiPassFreq4Bmp);
            this.filterHighPassButton.AddTile("OFF");
            this.filterHighPassButton.AddTile("31 Hz");
            this.filterHighPassButton.AddTile("62 Hz");
            this.filterHighPassButton.AddTile("125 Hz");
            this.filterHighPassButton.AddTile("500 Hz");
            this.filterHighPassButton.ItemString = "ohpf";
            // Five states: 0 is off and 1 to 4 match the images and tiles added above, in the same
            // order.
            this.filterHighPassButton.SetRange(0, 4);
            this.filterHighPassButton.InternalValue = 0;
            this.filterHighPassButton.AdjustType = ControlAdjustType.Toggle;
            this.filterHighPassButton.ValueChangeEvent += new MixerControl.dValueChange(this.parent.ControlValueChanged);

            this.filterLowPassButton.Name = "Low Pass Filter";
            this.filterLowPassButton.AddImage(fxHiPassOffBmp);
            this.filterLowPassButton.AddImage(fxLowPassFreq1Bmp);
            this.filterLowPassButton.AddImage(fxLowPassFreq2Bmp);
            this.filterLowPassButton.AddImage(fxLowPassFreq3Bmp);
            this.filterLowPassButton.AddTile("OFF");
            this.filterLowPassButton.AddTile("16 kHz");
            this.filterLowPassButton.AddTile("8 kHz");
            this.filterLowPassButton.AddTile("6.3 kHz");
            this.filterLowPassButton.ItemString = "olpf";
            // Four states: 0 is off and 1 to 3 match the images and tiles added above, in the same
            // order.
            this.filterLowPassButton.SetRange(0, 3);
            this.filterLowPassButton.InternalValue = 0;
            this.filterLowPassButton.AdjustType = ControlAdjustType.Toggle;
            this.filterLowPassButton.ValueChangeEvent += new MixerControl.dValueChange(this.parent.ControlValueChanged);

            this.delayKnob.Name = "Delay mS";
            this.delayKnob.ItemString = "odly";
            // Shown as 0 to 165 ms, one millisecond per 10 positions.
            this.delayKnob.SetRange(0, 1650);
            this.delayKnob.XlateToUserValue = delegate(int ival)
            { return (ival / 10).ToString("0"); };
            this.delayKnob.XlateFromUserValue = OutputDelayFromUserValue;
            this.delayKnob.XlateToDeviceValue = delegate(int ival)
            { return ival / 10; };
            this.delayKnob.XlateFromDeviceValue = OutputDelayFromDeviceValue;

            // set up the OutputFx partition
            // and add controls to the partition
            this.partition.BgColor = this.parent.matrixBgBrush;
            this.partition.Location = new Point(0, 0);
            this.partition.Size = new Size(1340, 1170);
            // Knob rows are 200 logical units apart; the two EQ rows sit at 320 and 520, in
            // columns 320, 520, 720 and 920.
            int row = 320;
            this.partition.AddControl(this.eqFreqBaseKnob, 320, row);
            this.partition.AddControl(this.eqFreqMidKnob, 520, row);
            this.partition.AddControl(this.eqFreqTrebleKnob, 720, row);
            this.partition.AddControl(this.eqFreqMetalCompKnob, 920, row);
            row += 200;
            this.partition.AddControl(this.eqGainBaseKnob, 320, row);
            this.partition.AddControl(this.eqGainMidKnob, 520, row);
            this.partition.AddControl(this.eqGainTrebleKnob, 720, row);
            this.partition.AddControl(this.eqGainMetalCompKnob, 920, row);

            // The AGC section starts at 620, and the output separator uses the same height; the
            // presets are stacked Music, Voice, Custom from 845 downward, which is not their index
            // order.
            this.partition.AgcSepY = row + 100;
            row += 200;
            this.partition.OutputSepY = this.partition.AgcSepY;
            this.partition.AddControl(this.presetButtons[1], 130, this.partition.AgcSepY + 225);
            this.partition.AddControl(this.presetButtons[2], 130, this.partition.AgcSepY + 325);
            this.partition.AddControl(this.presetButtons[0], 130, this.partition.AgcSepY + 425);
            // row reaches 950 for the AGC knobs, which are spaced AgcKnobSpacing apart.
            row += 230;
            this.partition.AgcKnobSpacing = 200;
            this.partition.AddControl(this.agcAmountKnob, 320, row);
            this.partition.AddControl(this.agcHoldKnob, 320 + this.partition.AgcKnobSpacing, row);
            this.partition.AddControl(this.agcAttackKnob, 320 + this.partition.AgcKnobSpacing * 2, row);
            this.partition.AddControl(this.agcReleaseKnob, 320 + this.partition.AgcKnobSpacing * 3, row);

            this.partition.RightColumnX = 1040;
            // Filters and delay share a right column at x 1183; the delay lands at 620 + 330 =
            // 950, the same height as the AGC row.
            this.partition.AddControl(this.filterHighPassButton, 1183, 325);
            this.partition.AddControl(this.filterLowPassButton, 1183, 450);
            this.partition.AddControl(this.delayKnob, 1183, this.partition.OutputSepY + 330);

            // INITIALIZE AND ACTIVATE THE PARTITION
            this.partition.Visible = true;
            this.partition.RenderRequestEvent += new CanvasPartition.dRenderRequest(parent.RenderRequest);
            // Because boundary starts empty at the origin, the union covers the partition's
            // boundary together with the origin.
            this.boundary = Rectangle.Union(this.boundary, partition.Boundary);
        }
        
        private void OutputFxEditorForm_Load(object sender, EventArgs e)
        {
            // Paste is offered only when the copy buffer holds output FX settings.
            this.cmiPaste.Enabled = parent.fxCopyBuffType == MainForm.eFxCopyBuffType.Output;
            FitToCanvas();
        }

        /// <summary>
        /// Called from other threads. Invoke runs this same method on the UI thread and waits, so
        /// displayed is set before it is returned.
        /// </summary>
        internal bool Displayed(int Index)
        {
            bool displayed = false;
            // InvokeRequired is tested together with IsHandleCreated, so before the handle exists
            // the call falls through to the plain Visible and index test on the calling thread.
            if (this.InvokeRequired && this.IsHandleCreated)
            {
                this.Invoke(new MethodInvoker(delegate()
                {
                    displayed = Displayed(Index);
                }));
            }
            else if (this.Visible && Index == this.currentFxIndex)
                displayed = true;
            return displayed;
        }

        /// <summary>
        /// Fills the controls from one stored record and sets their visibility. A MixerControl
        /// sender selects the record at its Index and makes that index current for the controls;
        /// any other sender, such as the Paste menu item, loads parent.fxCopyBuffer, keeps the
        /// current index and leaves fxCtrlVals unused, so it may be null.
        /// </summary>
        internal void LoadControlValues(object sender, AmpState.FxControlValues[] fxCtrlVals)
        {
            AmpState.FxControlValues ctrlVals = null;
            if (sender is MixerControl)
            {
                MixerControl s = sender as MixerControl;
                this.currentFxIndex = s.Index;
                foreach (FieldInfo i in this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    // Only fields whose type has MixerControl as its direct base are retagged; the
                    // presetButtons array field has Array as its base, so its buttons keep indexes
                    // 0 to 2 for PresetsChanged.
                    if (i.FieldType.BaseType != typeof(MixerControl)) continue;
                    ((MixerControl)i.GetValue(this)).Index = this.currentFxIndex;
                }

                ctrlVals = fxCtrlVals[s.Index];
            }
            else
                ctrlVals = parent.fxCopyBuffer;

            int fxEdNum = this.currentFxIndex + 1;
            // 1 when either loop mode button is on, otherwise 0.
            int loopMode = parent.mainModeButtons[(int)MainForm.eAmpModeIndex.LoopA].InternalValue == 1 ||
                parent.mainModeButtons[(int)MainForm.eAmpModeIndex.LoopB].InternalValue == 1 ? 1 : 0;
            bool loopModeB = loopMode == 1;
            // agcPreset is used as an index here, so it must be 0, 1 or 2.
            this.presetButtons[ctrlVals.agcPreset].InternalValue = 1;
            // In effect, the metal comp EQ shows in loop mode and, outside it, only for channels 2
            // and 4.
            if (loopModeB || (!loopModeB && (fxEdNum == 2 || fxEdNum == 4)))
            {   // Conditionally hide extended EQ in Dual and in Quad in left and right columns
                this.eqFreqMetalCompKnob.Visible = true;
                this.eqGainMetalCompKnob.Visible = true;
            }
            else
            {
                this.eqFreqMetalCompKnob.Visible = false;
                this.eqGainMetalCompKnob.Visible = false;
            }

            // AGC controls show for channel 2 in any mode and for channel 1 in loop mode; hold,
            // attack and release additionally need the Custom preset on, as in PresetsChanged.
            if ((loopModeB && fxEdNum == 1) || fxEdNum == 2)
            {   //  Loop mode, FX 1 or it is ALWAYS Dual mode
                
                this.agcAmountKnob.Visible = true;
                if (this.presetButtons[0].InternalValue == 1)
                {
                    this.agcHoldKnob.Visible = true;
                    this.agcAttackKnob.Visible = true;
                    this.agcReleaseKnob.Visible = true;
                }
                else
                {
                    this.agcHoldKnob.Visible = false;
                    this.agcAttackKnob.Visible = false;
                    this.agcReleaseKnob.Visible = false;
                }
                for (int i = 0; i < this.presetButtons.Length; i++)
                    this.presetButtons[i].Visible = true;
            }
            else
            {
                this.agcAmountKnob.Visible = false;
                this.agcHoldKnob.Visible = false;
                this.agcAttackKnob.Visible = false;
                this.agcReleaseKnob.Visible = false;
                for (int i = 0; i < this.presetButtons.Length; i++)
                    this.presetButtons[i].Visible = false;
            }

            // These controls appear only in the left FX window of the Dual and Loop mode.
            if (fxEdNum == 1 || fxEdNum == 2)
            {
                this.filterHighPassButton.Visible = true;
                this.filterLowPassButton.Visible = true;
                this.delayKnob.Visible = true;
            }
            else
            {
                this.filterHighPassButton.Visible = false;
                this.filterLowPassButton.Visible = false;
                this.delayKnob.Visible = false;
            }

            // The static counter is raised around the assignments below and restored afterwards,
            // so a caller can lower it beforehand to offset it, as cmiPaste_Click does.
            MainForm.suppressOutgoingCommMessages++;
            this.eqFreqBaseKnob.InternalValue = ctrlVals.eqFreqBase;
            this.eqFreqMidKnob.InternalValue = ctrlVals.eqFreqMid1;
            this.eqFreqTrebleKnob.InternalValue = ctrlVals.eqFreqTreble;
            this.eqFreqMetalCompKnob.InternalValue = ctrlVals.eqFreqMetalComp;
            this.eqGainBaseKnob.InternalValue = ctrlVals.eqGainBase;
            this.eqGainMidKnob.InternalValue = ctrlVals.eqGainMid1;
            this.eqGainTrebleKnob.InternalValue = ctrlVals.eqGainTreble;
            this.eqGainMetalCompKnob.InternalValue = ctrlVals.eqGainMetalComp;
            this.agcAmountKnob.InternalValue = ctrlVals.agcAmount;
            this.agcHoldKnob.InternalValue = ctrlVals.agcHold;
            this.agcAttackKnob.InternalValue = ctrlVals.agcAttack;
            this.agcReleaseKnob.InternalValue = ctrlVals.agcRelease;
            this.filterHighPassButton.InternalValue = ctrlVals.outHpFilter;
            this.filterLowPassButton.InternalValue = ctrlVals.outLpFilter;
            this.delayKnob.InternalValue = ctrlVals.delay;
            MainForm.suppressOutgoingCommMessages--;
        }

        /// <summary>
        /// Copies control positions into a record: the one at the sender's Index for a MixerControl
        /// sender, otherwise parent.fxCopyBuffer, as the Copy menu does with a null array.
        /// </summary>
        internal void SaveControlValues(object sender, AmpState.FxControlValues[] fxCtrlVals)
        {
            AmpState.FxControlValues ctrlVals = null;
            if (sender is MixerControl)
                ctrlVals = fxCtrlVals[((MixerControl)sender).Index];
            else
                ctrlVals = parent.fxCopyBuffer;

            ctrlVals.eqFreqBase = this.eqFreqBaseKnob.InternalValue;
            ctrlVals.eqFreqMid1 = this.eqFreqMidKnob.InternalValue;
            ctrlVals.eqFreqTreble = this.eqFreqTrebleKnob.InternalValue;
            ctrlVals.eqFreqMetalComp = this.eqFreqMetalCompKnob.InternalValue;
            ctrlVals.eqGainBase = this.eqGainBaseKnob.InternalValue;
            ctrlVals.eqGainMid1 = this.eqGainMidKnob.InternalValue;
            ctrlVals.eqGainTreble = this.eqGainTrebleKnob.InternalValue;
            ctrlVals.eqGainMetalComp = this.eqGainMetalCompKnob.InternalValue;
            ctrlVals.agcAmount = this.agcAmountKnob.InternalValue;
            ctrlVals.agcHold = this.agcHoldKnob.InternalValue;
            ctrlVals.agcAttack = this.agcAttackKnob.InternalValue;
            ctrlVals.agcRelease = this.agcReleaseKnob.InternalValue;
            // agcPreset takes the first preset that is on; if none is on, it keeps its previous
            // value.
            for (int i = 0; i < this.presetButtons.Length; i++)
                if (this.presetButtons[i].InternalValue == 1)
                {
                    ctrlVals.agcPreset = i;
                    break;
                }
            ctrlVals.outHpFilter = this.filterHighPassButton.InternalValue;
            ctrlVals.outLpFilter = this.filterLowPassButton.InternalValue;
            ctrlVals.delay = this.delayKnob.InternalValue;
        }

        /// <summary>
        /// Matrix operations prepend by default, so points are scaled first and then translated,
        /// giving client = logical * pageScale + pageOffset, the same mapping as LogicalToClient.
        /// </summary>
        private void pbMain_Paint(object sender, PaintEventArgs pe)
        {
            gdiMatrix.Reset();
            gdiMatrix.Translate(this.pageOffset.X, this.pageOffset.Y);
            gdiMatrix.Scale(this.pageScale, this.pageScale);
            pe.Graphics.Transform = gdiMatrix;
            pe.Graphics.SmoothingMode = this.parent.appState.GraphicsQuality;
            // The clip is converted to logical units so the partition can compare it with its own
            // coordinates.
            Rectangle clip = ClientToLogical(pe.ClipRectangle);
            // Channel, loop mode and Custom preset state are pushed to the partition on every
            // paint, since they can change between paints.
            this.partition.OutputChannel = this.currentFxIndex + 1;
            if (this.parent.mainModeButtons[(int)MainForm.eAmpModeIndex.LoopA].InternalValue == 1 ||
                parent.mainModeButtons[(int)MainForm.eAmpModeIndex.LoopB].InternalValue == 1)
                this.partition.LoopMode = true;
            else
                this.partition.LoopMode = false;
            if (this.presetButtons[0].InternalValue == 1)
                this.partition.AgcCustomPreset = true;
            else
                this.partition.AgcCustomPreset = false;
            // The background pass is drawn first and the overlay pass over it.
            this.partition.Render(pe.Graphics, clip, (int)ePass.Background);
            this.partition.Render(pe.Graphics, clip, (int)ePass.Overlay);
        }

        private void pbMain_Resize(object sender, EventArgs e)
        {
            FitToCanvas();
            pbMain.Invalidate();
        }

        private void OutputFxEditorForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                return;

            this.pbMain.Invalidate();
        }

        private void pbMain_MouseEnter(object sender, EventArgs e)
        {
            if (!this.pbMain.Focused)
                this.pbMain.Focus();  // this is how DropDownLists get deselected
            // Seeds the position used by the next Pan move and by MouseLeave.
            this.lastClientMouseLocation = this.PointToClient(Control.MousePosition);
        }

        private void pbMain_MouseLeave(object sender, EventArgs e)
        {
            // send a message to the partition on any control, that the mouse has left
            // the partition area.  Controls can deactivate if needed.
            Point pt = ClientToLogical(this.lastClientMouseLocation);
            // The synthesized event is a left-button release at the last known logical point.
            MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
            this.partition.OnMouseUp(pt, args);
        }

        private void pbMain_MouseWheel(object sender, MouseEventArgs e)
        {
            // Taken before the scale changes, so the same logical point can be put back under the
            // cursor afterwards.
            Point logicalPoint = ClientToLogical(e.Location);
            if (Control.ModifierKeys == Keys.None || Control.ModifierKeys == Keys.Control)
            {
                // Plain steps scale by 0.875 and Ctrl steps by 0.9375; shrinking stops once the
                // scale is at or below 0.1 and growing once it is at or above 2.0, so the last
                // step can pass those bounds slightly.
                if (e.Delta < 0)
                {
                    if (this.pageScale > 0.1f)
                        this.pageScale *= (Control.ModifierKeys == Keys.Control) ? 0.9375f : 0.875f;
                }
                else if (this.pageScale < 2.0)
                    this.pageScale /= (Control.ModifierKeys == Keys.Control) ? 0.9375f : 0.875f;

                // After a plain step, scales near 1 snap to exactly 1, so for example 0.95 becomes
                // 1.0. Ctrl's finer steps do not snap, so they can leave 1.
                if (Control.ModifierKeys != Keys.Control && pageScale >= 0.92f && pageScale <= 1.08f)
                    this.pageScale = 1.0f;
                // The offset that returns logicalPoint to the cursor anchors the zoom there: at
                // scale 0.5, cursor x 100 and logical x 180 give an offset of 100 - 90 = 10.
                this.pageOffset = PageOffsetFromCL(e.Location, logicalPoint);
                this.pbMain.Invalidate();
            }
        }

        /// <summary>
        /// Only a press in the Idle state does anything; a press during Pan or Adjust is ignored.
        /// </summary>
        private void pbMain_MouseDown(object sender, MouseEventArgs e)
        {
            Point pt = ClientToLogical(e.Location);
            switch (this.mouseState)
            {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right)
                    {
                        // A right press inside the partition is passed on but leaves the state
                        // Idle, so the release still opens the context menu.
                        if (this.partition.Contains(pt))
                        {
                            this.partition.OnMouseDown(pt, e);
                            return;
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        if (this.partition.Contains(pt))
                        {
                            this.partition.OnMouseDown(pt, e);
                            // A non-null AdjustTarget means the press landed on a control that
                            // takes the following moves instead of panning.
                            if (this.partition.AdjustTarget != null)
                            {
                                this.mouseState = eMouseState.Adjust;
                                // With Ctrl held while grabbing a knob, the knob's MouseMultiplier
                                // is set to 1.
                                if (partition.AdjustTarget is RotoryKnob && Control.ModifierKeys == Keys.Control)
                                    (partition.AdjustTarget as RotoryKnob).MouseMultiplier = 1;
                            }
                        }
                        // A left press that no control took, inside or outside the partition,
                        // starts a pan with the cursor confined to the form's client area on
                        // screen.
                        if (this.mouseState != eMouseState.Adjust)
                        {
                            this.Cursor = parent.panCursor;
                            Cursor.Clip = this.RectangleToScreen(this.ClientRectangle);
                            this.mouseState = eMouseState.Pan;
                        }
                    }
                    break;
            }
        }

        private void pbMain_MouseMove(object sender, MouseEventArgs e)
        {
            Point pt = ClientToLogical(e.Location);
            switch (this.mouseState)
            {
                case eMouseState.Idle:
                    // Cleared first so both fields stay empty when nothing is under the cursor;
                    // pbMain_MouseDoubleClick reads the empty name as whitespace.
                    this.stsControlName.Text = "";
                    this.stsControlValue.Text = "";
                    if (this.partition.Contains(pt))
                    {
                        this.partition.OnMouseMove(pt);
                        if (this.partition.MouseOverTarget != null)
                        {
                            this.stsControlName.Text = this.partition.MouseOverTarget.Name;
                            this.stsControlValue.Text = this.partition.MouseOverTarget.ToString();
                        }
                    }
                    break;
                case eMouseState.Pan:
                    // The client-pixel movement is added straight to pageOffset, so the view
                    // follows the cursor pixel for pixel at any scale.
                    this.pageOffset.X += e.Location.X - this.lastClientMouseLocation.X;
                    this.pageOffset.Y += e.Location.Y - this.lastClientMouseLocation.Y;
                    this.pbMain.Invalidate();
                    break;
                case eMouseState.Adjust:
                    this.stsControlValue.Text = "";
                    if (this.partition.AdjustTarget != null)
                    {
                        this.partition.OnMouseMove(pt);
                        this.stsControlValue.Text = this.partition.AdjustTarget.ToString();
                    }
                    break;
            }
            // Updated in every state, so the next Pan delta is measured from this event.
            this.lastClientMouseLocation = e.Location;
        }

        private void pbMain_MouseUp(object sender, MouseEventArgs e)
        {
            Point pt = ClientToLogical(e.Location);
            switch (this.mouseState)
            {
                case eMouseState.Idle:
                    if (e.Button == MouseButtons.Right)
                    {
                        // Opens at the cursor, converted from form client to screen coordinates.
                        this.contextMenu.Show(this.PointToScreen(e.Location));
                    }
                    break;
                case eMouseState.Pan:
                    this.Cursor = Cursors.Default;
                    // Releases the cursor clip set when the pan began.
                    Cursor.Clip = Rectangle.Empty;
                    this.pbMain.Invalidate();
                    this.mouseState = eMouseState.Idle;
                    break;
                case eMouseState.Adjust:
                    // Only the left button ends an adjustment; other releases leave the control
                    // grabbed.
                    if (e.Button == MouseButtons.Left)
                    {
                        this.partition.OnMouseUp(pt, e);
                        this.mouseState = eMouseState.Idle;
                    }
                    break;
            }
        }

        private void pbMain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point pt = ClientToLogical(e.Location);
            // The name field is empty when the last idle move found no control under the cursor,
            // and a double click there refits the view.
            if (this.stsControlName.Text == "")
            {   // touching whitespace
                this.FitToCanvas();
                return;
            }
            if (this.partition.Contains(pt))
                this.partition.OnDoubleClick(pt, e);
        }
        #region rendering support

        public Point ClientToLogical(Point client)
        {
            // Inverse of LogicalToClient; the added 0.5 rounds non-negative results: with offset
            // 10 and scale 0.3, client 60 gives 50 / 0.3 = 166.67, which becomes 167.
            return new Point((int)((client.X - this.pageOffset.X) / this.pageScale + 0.5f),
                (int)((client.Y - this.pageOffset.Y) / this.pageScale + 0.5f));
        }

        public Rectangle ClientToLogical(Rectangle client)
        {
            Point p = this.ClientToLogical(new Point(client.Left, client.Top));
            Point q = this.ClientToLogical(new Point(client.Right, client.Bottom));
            // Both corners are converted separately and the size adds 1 to the distance between
            // them.
            return new Rectangle(p.X, p.Y, q.X - p.X + 1, q.Y - p.Y + 1);
        }

        public Point LogicalToClient(Point logical)
        {
            return new Point((int)(logical.X * this.pageScale + this.pageOffset.X + 0.5),
                (int)(logical.Y * this.pageScale + this.pageOffset.Y + 0.5));
        }

        public Rectangle LogicalToClient(Rectangle logical)
        {
            Point p = this.LogicalToClient(new Point(logical.Left, logical.Top));
            Point q = this.LogicalToClient(new Point(logical.Right, logical.Bottom));
            return new Rectangle(p.X, p.Y, q.X - p.X + 1, q.Y - p.Y + 1);
        }

        public PointF PageOffsetFromCL(Point client, Point logical)
        {
            // Solves client = logical * pageScale + offset for the offset.
            return new PointF(client.X - logical.X * this.pageScale, client.Y - logical.Y * this.pageScale);
        }

        /// <summary>
        /// Both points are converted and rounded before subtracting, so the result is a logical
        /// delta.
        /// </summary>
        public Size ClientDeltaToLogicalDelta(Point a, Point b)
        {
            a = this.ClientToLogical(a);
            b = this.ClientToLogical(b);
            return new Size(b.X - a.X, b.Y - a.Y);
        }

        /// <summary>
        /// Clicking on a preset button will unselect all the other preset buttons,
        /// and push button ITSELF again on prior to any upper level messaging.
        /// This will ensure that a preset button appears to behave like a radio button,
        /// but will retain the properties of a push button,
        /// including a controls unique id on the outbound message.
        /// </summary>
        /// <param name="sender"></param>
        internal void PresetsChanged(MixerControl sender)
        {
            // Turning one on clears the others and sends the new preset. Turning off the one that
            // is on pushes it on again, so one preset always stays selected.
            if (sender.InternalValue == 1)
            {
                for (int i = 0; i < presetButtons.Length; i++)
                    if (i != sender.Index) presetButtons[i].InternalValue = 0;

                if (sender.Index == 0)   // this was the "Custom" user preset button
                {
                    agcHoldKnob.Visible = true;
                    agcAttackKnob.Visible = true;
                    agcReleaseKnob.Visible = true;
                }
                else if (sender.Index == 1)   // trip the special responses the Music preset
                {
                    agcHoldKnob.Visible = false;
                    agcAttackKnob.Visible = false;
                    agcReleaseKnob.Visible = false;
                }
                else if (sender.Index == 2)   // trip the special responses the Voice preset
                {
                    agcHoldKnob.Visible = false;
                    agcAttackKnob.Visible = false;
                    agcReleaseKnob.Visible = false;
                }

                // The channel number is sent in hexadecimal, so index 9 goes as "A", with the
                // button's Index 0 to 2 as the value; this happens only after the other buttons
                // are cleared.
                parent.ampInterface.SetCommand((currentFxIndex + 1).ToString("X"), sender.ItemString, sender.Index.ToString());
            }
            else if (Array.TrueForAll(presetButtons, p => p.InternalValue == 0))
                sender.InternalValue = 1;
            // Repaints in both branches, since button images and the visible knobs may have
            // changed.
            pbMain.Invalidate();
        }
        #endregion

        #region special XlateFrom and XlateTo functions

        /// <summary>
        /// The position is divided by 20 to index eqFreq; values of five digits, 10000 and above,
        /// are shown in kilohertz, so 12500 gives "12.5K" and 10000 gives "10K".
        /// </summary>
        private string EqFreqToUserValue(int ival)
        {
            ival /= 20;
            string s = eqFreq[ival].ToString();
            if (s.Length > 4)
            {
                return ((float)eqFreq[ival] / 1000).ToString("#.##") + "K";
            }
            return eqFreq[ival].ToString();
        }

        /// <summary>
        /// Picks the table entry nearest the typed hertz value and returns its position; on a tie
        /// the lower entry wins, because only a strictly smaller distance replaces it. Typing 140
        /// is 15 from 125 and 20 from 160, so index 8, position 160. Text that does not parse as an
        /// integer ends in the range message.
        /// </summary>
        private int EqFreqFromUserValue(string uval)
        {
            try
            {
                int userVal = Convert.ToInt32(uval);
                // Larger than any distance an in-range entry can produce.
                int minVal = 100000000;
                int retVal = 0;
                for (int i = 0; i < eqFreq.Length; i++)
                {
                    int delta = Math.Abs(eqFreq[i] - userVal);
                    if (delta < minVal)
                    {
                        minVal = delta;
                        retVal = i;
                    }
                }
                return retVal * 20;
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 20 to 20000");
            }
        }

        internal int EqFreqFromDeviceValue(int ival)
        {
            // Expects a value that is an exact entry of the sorted table: 400 is index 13, giving
            // position 260.
            int r = Array.BinarySearch(eqFreq, ival);
            return r * 20;
        }

        internal int EqFreqMcFromDeviceValue(int ival)
        {
            // Inverse of the metal comp device delegate: 1500 gives 50, which shows again as 1500.
            return (ival - 1000) / 10;
        }

        private int EqFreqMcFromUserValue(string uval)
        {
            try
            {
                // Uses the same mapping as the device side; a typed value between steps shows as
                // the lower step, so 1700 gives 70, which displays as 1500.
                return (Convert.ToInt32(uval) - 1000) / 10;
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 1000 to 9000");
            }
        }

        private int EqGainFromUserValue(string uval)
        {
            try
            {
                double d = Convert.ToDouble(uval);
                // The quarter-dB offset, away from zero, moves the result off a step boundary. For
                // example, 2.5 gives 110 and -2.5 gives -110, which display back as 2.5 and -2.5.
                d += Math.Sign(d) * 0.25;
                return (int)(d * 20 * 2);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is -12 to +12");
            }
        }

        private int EqGainMcFromUserValue(string uval)
        {
            try
            {
                double d = Convert.ToDouble(uval);
                d += 0.25;
                // Metal comp gain uses 80 positions per dB, and the quarter dB lifts the value
                // past a step edge: typing 6 gives 6.25 * 80 = 500, which shows as 500 / 40 / 2.0
                // = 6.0.
                return (int)(d * 20 * 2 * 2);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 0 to +12");
            }
        }

        internal int EqGainFromDeviceValue(int ival)
        {
            // Device tenths of a dB become positions: 25 gives 2.5 * 40 = 100, which shows as 2.5.
            double d = Convert.ToDouble(ival) / 10.0;
            return (int)(d * 20 * 2);
        }

        internal int EqGainMcFromDeviceValue(int ival)
        {
            // 120 gives 120 * 40 / 5 = 960, the top of the metal comp gain range.
            return (ival * 20 * 2) / 5;
        }

        internal int AgcAmountFromUserValue(string uval)
        {
            try
            {
                int i = Convert.ToInt32(uval);
                // The typed whole number times 100, the inverse of the display division.
                return i * 100;
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 0 to 10");
            }

        }

        internal int AgcAmountFromDeviceValue(int ival)
        {
            // One device unit per 100 positions, matching the display steps.
            return ival * 100;
        }

        internal int AgcHoldFromUserValue(string uval)
        {
            try
            {
                int i = Convert.ToInt32(uval);
                // Typed seconds times 10 positions.
                return i * 10;
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 1 to 180");
            }
        }

        internal int AgcHoldFromDeviceValue(int ival)
        {
            // Device seconds times 10 positions.
            return ival * 10;
        }

        internal int AgcAttackFromUserValue(string uval)
        {
            try
            {
                double d = Convert.ToDouble(uval);
                // Typed value times 1000 positions: 0.5 gives 500, which sends 5.
                return (int)(d * 100.0 * 10);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 0.1 to 1.5 seconds");
            }
        }

        internal int AgcAttackFromDeviceValue(int ival)
        {
            // Device units times 100: 5 gives 500, which shows as 0.5.
            return ival * 100;
        }

        internal int AgcReleaseFromUserValue(string uval)
        {
            try
            {
                double d = Convert.ToDouble(uval);
                // Typed value times 200 positions: 1.5 gives 300, which sends 3.
                return (int)(d * 100.0 * 2);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 0.5 to 3.5 seconds");
            }
        }

        internal int AgcReleaseFromDeviceValue(int ival)
        {
            // Device units times 100: 3 gives 300, which shows as 1.5.
            return ival * 100;
        }

        internal int OutputDelayFromUserValue(string uval)
        {
            try
            {
                int i = Convert.ToInt32(uval);
                // Typed milliseconds times 10: 100 gives position 1000.
                return (int)(i * 10.0);
            }
            catch (Exception)
            {
                throw new Exception("Valid range is 0 to 165ms");
            }
        }

        internal int OutputDelayFromDeviceValue(int ival)
        {
            // Device milliseconds times 10 positions.
            return ival * 10;
        }
        #endregion

        /// <summary>
        /// Scales the whole boundary into the picture box. The smaller of the two axis ratios is
        /// used so both axes fit, and the spare space on the other axis is split evenly. A 542 by
        /// 492 box with a 1340 by 1170 boundary gives ratios 0.404 and 0.421, so the scale is 0.404
        /// and the vertical offset is (492 - 473) / 2, about 9.4.
        /// </summary>
        public void FitToCanvas()
        {
            // Skips the division by a zero width or height while the boundary has not been set.
            if (this.boundary.IsEmpty) return;
            float xScale, yScale;
            xScale = (float)this.pbMain.ClientRectangle.Width / this.boundary.Width;
            yScale = (float)this.pbMain.ClientRectangle.Height / this.boundary.Height;
            if (xScale < yScale)
            {   // width fills output fill
                pageOffset.X = 0;
                pageOffset.Y = (this.pbMain.ClientRectangle.Height - this.boundary.Height * xScale) / 2;
                pageScale = xScale;
            }
            else
            {   // height fills output fill
                pageOffset.Y = 0;
                pageOffset.X = (this.pbMain.ClientRectangle.Width - this.boundary.Width * yScale) / 2;
                pageScale = yScale;
            }
            this.pbMain.Invalidate();       
        }

        private void cmiCopy_Click(object sender, EventArgs e)
        {
            // A sender that is not a control saves to the copy buffer.
            SaveControlValues(sender, null);
            // Marks the buffer as holding output FX settings, which OutputFxEditorForm_Load and
            // the Paste item depend on.
            parent.fxCopyBuffType = MainForm.eFxCopyBuffType.Output;
            this.cmiPaste.Enabled = true;
        }

        private void cmiPaste_Click(object sender, EventArgs e)
        {
            // Loading from the buffer suppresses outgoing messages; lifting that here sends each
            // changed value as a manual change would.
            MainForm.suppressOutgoingCommMessages--;
            // A non-control sender loads from parent.fxCopyBuffer, with the array unused.
            LoadControlValues(sender, null);
            MainForm.suppressOutgoingCommMessages++;
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's component container is disposed only on an explicit Dispose, not from
            // a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the picture box that hosts all drawing and mouse handling, the two-field status
        /// strip, and the Copy and Paste context menu with Ctrl+C and Ctrl+V shortcuts; Paste
        /// starts disabled until Load or Copy enables it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputFxEditorForm));
            this.pbMain = new PictureBox();
            this.ssMain = new StatusStrip();
            this.stsControlName = new ToolStripStatusLabel();
            this.stsControlValue = new ToolStripStatusLabel();
            this.contextMenu = new ContextMenuStrip(this.components);
            this.cmiCopy = new ToolStripMenuItem();
            this.cmiPaste = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pbMain)).BeginInit();
            this.ssMain.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbMain
            // 
            this.pbMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pbMain.Location = new Point(0, 0);
            this.pbMain.Name = "pbMain";
            this.pbMain.Size = new Size(542, 492);
            this.pbMain.TabIndex = 0;
            this.pbMain.TabStop = false;
            this.pbMain.Paint += new PaintEventHandler(this.pbMain_Paint);
            this.pbMain.MouseDoubleClick += new MouseEventHandler(this.pbMain_MouseDoubleClick);
            this.pbMain.MouseDown += new MouseEventHandler(this.pbMain_MouseDown);
            this.pbMain.MouseEnter += new EventHandler(this.pbMain_MouseEnter);
            this.pbMain.MouseLeave += new EventHandler(this.pbMain_MouseLeave);
            this.pbMain.MouseMove += new MouseEventHandler(this.pbMain_MouseMove);
            this.pbMain.MouseUp += new MouseEventHandler(this.pbMain_MouseUp);
            this.pbMain.Resize += new EventHandler(this.pbMain_Resize);
            // 
            // ssMain
            // 
            this.ssMain.BackColor = Color.Gainsboro;
            this.ssMain.Items.AddRange(new ToolStripItem[] {
                this.stsControlName,
                this.stsControlValue});
            this.ssMain.Location = new Point(0, 495);
            this.ssMain.Name = "ssMain";
            this.ssMain.Size = new Size(542, 24);
            this.ssMain.TabIndex = 2;
            this.ssMain.Text = "statusStrip1";
            // 
            // stsControlName
            // 
            this.stsControlName.AutoSize = false;
            this.stsControlName.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.stsControlName.BorderStyle = Border3DStyle.Sunken;
            this.stsControlName.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.stsControlName.Name = "stsControlName";
            this.stsControlName.Size = new Size(150, 19);
            this.stsControlName.Text = "control name";
            // 
            // stsControlValue
            // 
            this.stsControlValue.AutoSize = false;
            this.stsControlValue.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.stsControlValue.BorderStyle = Border3DStyle.Sunken;
            this.stsControlValue.Name = "stsControlValue";
            this.stsControlValue.Size = new Size(150, 19);
            this.stsControlValue.Text = "val";
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new ToolStripItem[] {
                this.cmiCopy,
                this.cmiPaste});
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.Size = new Size(145, 48);
            // 
            // cmiCopy
            // 
            this.cmiCopy.Name = "cmiCopy";
            this.cmiCopy.ShortcutKeys = Keys.Control | Keys.C;
            this.cmiCopy.Size = new Size(144, 22);
            this.cmiCopy.Text = "Copy";
            this.cmiCopy.ToolTipText = "Copy these FX settings";
            this.cmiCopy.Click += new EventHandler(this.cmiCopy_Click);
            // 
            // cmiPaste
            // 
            this.cmiPaste.Enabled = false;
            this.cmiPaste.Name = "cmiPaste";
            this.cmiPaste.ShortcutKeys = Keys.Control | Keys.V;
            this.cmiPaste.Size = new Size(144, 22);
            this.cmiPaste.Text = "Paste";
            this.cmiPaste.ToolTipText = "Paste last copied FX settings";
            this.cmiPaste.Click += new EventHandler(this.cmiPaste_Click);
            // 
            // OutputFxEditorForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(542, 519);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.pbMain);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "OutputFxEditorForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "OutputFxEditorForm";
            this.Load += new EventHandler(this.OutputFxEditorForm_Load);
            this.VisibleChanged += new EventHandler(this.OutputFxEditorForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pbMain)).EndInit();
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
