/*
 * Runs the main mixer window: it builds a logical canvas of custom mixer controls arranged in
 * column partitions, draws it with a pan and zoom transform, and ties each control to the amp
 * through ampInterface. A user change reaches the amp when the control's ValueChangeEvent calls
 * ControlValueChanged, which sends the control's ItemString with its 1-based hex channel. Incoming
 * text is split by RxMessageParser and queued; a background task started by RxThread drains the
 * queue, merges meter reports into peak values, and applies everything through ProcessRxMessage on
 * that task's thread. Timers poll amp status every second, poll loop current during calibration,
 * and drive a meter demo. Painting, hit-testing, zooming and every coordinate conversion share the
 * view held in appState.currentView (pageScale and pageOffset).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Net;
using System.Reflection;
using MixerControls;
using RWey.Utilities;
using RWey.Utilities.Extensions;

namespace FenviVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Shown in the title bar at start-up and after each successful connection; after a file is
        /// opened it is combined with that file's name.
        /// </summary>
        internal const string APP_TITLEBAR_TEXT = "PLA DL210 Mixer";

        /// <summary>
        /// Assigned to the static MixerControl.PixelsPerInch in the constructor, so it applies to
        /// every control built afterwards.
        /// </summary>
        internal const int PPI = 160;
        /// <summary>
        /// Sizes every per-input array and loop; defaultInputNames and the meter parsing also
        /// assume exactly seven inputs, since ivu reports carry seven level characters.
        /// </summary>
        internal const int INPUT_COUNT = 7;
        /// <summary>
        /// Four outputs; outVuValues holds two more slots than this for the main meters, so ovu
        /// reports carry six level characters.
        /// </summary>
        internal const int OUTPUT_COUNT = 4;
        /// <summary>
        /// Adjacent columns are placed columnWidth - COLUMN_MARGIN apart, so each overlaps its
        /// neighbour by this width; many layout offsets in BuildColumns are halves or quarters of
        /// it.
        /// </summary>
        internal const int COLUMN_MARGIN = 40;
        /// <summary>
        /// Weight of the loop current running average in ProcessRxMessage: each new loopcur sample
        /// counts 1/4 and the previous average 3/4.
        /// </summary>
        private const int LOOP_SAMPLES = 4;

        /// <summary>
        /// Holds settings and the view state (pageScale, pageOffset, stored views) that painting
        /// and all coordinate conversions read.
        /// </summary>
        internal AppState appState;

        /// <summary>
        /// Stored trim, type and effect values per channel; when a configuration file is opened
        /// this object is replaced as a whole and then applied to the controls with Load.
        /// </summary>
        internal AmpState ampState;

        /// <summary>
        /// Last status word received with staamp; ampStatus tests bits of it to build the loop
        /// status text.
        /// </summary>
        internal uint ampLoopStatus;
        /// <summary>
        /// Latest looptest result for loop A (channel 1); it reads NO_AMP_CONNECTED until a reply
        /// arrives, and ampStatus checks it after the shutdown bit.
        /// </summary>
        internal int ampLoopATestResult = (int)eLoopTestResult.NO_AMP_CONNECTED;
        internal int ampLoopBTestResult = (int)eLoopTestResult.NO_AMP_CONNECTED;
        /// <summary>
        /// Temperatures from the statempamp1, statempamp2 and statempcodec replies, stored as the
        /// integers received.
        /// </summary>
        internal int amp1Temperature;
        internal int amp2Temperature;
        internal int ampTemperature;
        /// <summary>
        /// Each editor is created once and reused for every channel: a click loads that channel's
        /// values before ShowDialog and saves them after. ProcessRxMessage asks each editor whether
        /// it is displaying a channel to decide whether an incoming value goes to the editor's
        /// control or straight into ampState.
        /// </summary>
        internal InputFxEditorForm inputFxEditor;
        internal OutputFxEditorForm outputFxEditor;
        internal CalibrationForm calibrationForm;
        internal InputTrimForm inputTrimEditor;
        /// <summary>
        /// Idle until a left press; the press moves to Adjust when it lands on an adjustable
        /// control and to Pan otherwise, and the matching release returns to Idle.
        /// </summary>
        private eMouseState mouseState;
        /// <summary>
        /// Previous pointer position; MouseMove adds the difference from it to pageOffset while
        /// panning, and MouseLeave sends a release at this point.
        /// </summary>
        private Point lastClientMouseLocation;

        private enum eMouseState { Idle, Pan, Adjust }

        /// <summary>
        /// Background of the input columns; BuildColumns samples it from the knob bitmap's top-left
        /// pixel so the column matches the knob image's surroundings.
        /// </summary>
        internal Brush matrixBgBrush;

        /// <summary>
        /// Union of all partition boundaries in logical units; FitToCanvas scales this rectangle to
        /// the canvas and does nothing while it is still Empty.
        /// </summary>
        private Rectangle boundary = Rectangle.Empty;
        /// <summary>
        /// Kept in the order partitions are added; painting, hit-testing and mouse forwarding all
        /// walk it in that order, so earlier partitions draw first and win first-hit searches.
        /// </summary>
        private List<CanvasPartition> partitionList = new List<CanvasPartition>();

        /// <summary>
        /// Indexed by input number; supplies both the physical labels and the starting user names,
        /// so it must hold INPUT_COUNT entries.
        /// </summary>
        private string[] defaultInputNames = { "Dig L", "Dig R", "Mic 1", "Mic 2", "Line 1", "Line 2", "70-100V" };
        /// <summary>
        /// Indexed by output number; entry 0 is exchanged with defaultOutputNamesAlt by
        /// MainModeChanged when speaker mode is selected.
        /// </summary>
        private string[] defaultOutputNames = { "Loop A", "Loop B", "Line A", "Line B" };
            private string defaultOutputNamesAlt = "Speaker";
        private Font labelFontSm = new Font("Arial", 20, FontStyle.Bold);
        private Font labelFontLg = new Font("Arial", 24, FontStyle.Bold);

        /// <summary>
        /// Background of the stereo link strips under the input columns and beside the output
        /// column.
        /// </summary>
        private Brush stereoPartitionBgBrush = new SolidBrush(Color.FromArgb(51, 51, 51));
        private Brush outputBgBrush;

        /// <summary>
        /// Reused by every paint: reset, then translated and scaled from the current view.
        /// </summary>
        private Matrix gdiMatrix = new Matrix(1, 0, 0, 1, 0, 0);
        /// <summary>
        /// Taken for the whole of pbMain_Paint; any other holder of this mutex delays painting
        /// until it releases it.
        /// </summary>
        internal Mutex gdiMutex = new Mutex();

        /// <summary>
        /// One set of effect values plus a tag telling whether it came from an input or an output
        /// channel; the tag stays Empty until something is stored.
        /// </summary>
        internal AmpState.FxControlValues fxCopyBuffer = new AmpState.FxControlValues();
        internal enum eFxCopyBuffType { Empty, Input, Output }
        internal eFxCopyBuffType fxCopyBuffType = eFxCopyBuffType.Empty;

        /// <summary>
        /// Configuration file name; tsbtOpen_Click replaces it with the full path of the file that
        /// was opened.
        /// </summary>
        internal string AmpStateFilename = "DORSALIN.cfg";

        /// <summary>
        /// Both dialogs are created once; version and network replies write into their properties
        /// while they are hidden, so they show the latest values whenever they are opened.
        /// </summary>
        internal AboutBox AboutBoxDialog = new AboutBox();
        internal NetworkInfoForm NetworkInfo = new NetworkInfoForm();
        /// <summary>
        /// Tick pens shared by all matrix knobs; the idle pen is a clone of the adjust pen with
        /// only its colour changed.
        /// </summary>
        internal Pen InputTickAdjustPen;
        internal Pen InputTickIdlePen;
        internal Pen graticulePen;

        /// <summary>
        /// Back colours of the connect button after a successful or failed connection attempt.
        /// </summary>
        internal Color LIGHT_GREEN = Color.FromArgb(34, 181, 78);
        internal Color LIGHT_RED = Color.FromArgb(255, 60, 60);

        public enum eAmpInterfaces { Serial, Network, USB };
        internal enum eAmpModeIndex { LoopA, LoopB };
        /// <summary>
        /// Transport to the amp; Amp_Connect and Amp_Disconnect tell serial, network and USB apart
        /// by runtime type, and every SetCommand and GetCommand in this form goes through it.
        /// </summary>
        internal AmpInterface ampInterface;

        // Per thread: a thread raises it to hold back only the changes made on that thread.
        [ThreadStatic]
        internal static int suppressOutgoingCommMessages = 0;

        /// <summary>
        /// Indexed [input, output]; each knob sends item oivol plus its input as a hex digit, with
        /// its output as the channel.
        /// </summary>
        public RotoryKnob[,] inputKnobs;
        public PushButton[] input48vButtons;
        public PushButton[] inputTypeButtons;
        public PushButton[] inputTrimButtons;
        public PushButton[] inputMuteButtons;
        public PushButton[] inputSoloButtons;
        public PushButton[] inputFxButtons;
        /// <summary>
        /// Paired through StereoBuddy as (0,1), (2,3) and (4,5); input 6 has no partner.
        /// </summary>
        public InputFader[] inputFaders;
        public InputVuMeter[] inputVuMeters;
        public MixerLabel[] inputPhyNames;
        public MixerLabel[] inputUserNames;
        public StereoButton[] inputStereoButtons;
        public OutputFader[] outputFaders;
        public OutputVuMeter[] outputVuMeters;
        public MixerLabel[] outputPhyNames;
        /// <summary>
        /// Extra label that replaces output 1's hidden controls while phased array mode is
        /// selected.
        /// </summary>
        public MixerLabel outputSlaveMessage;
        public MixerLabel[] outputUserNames;
        public PushButton[] outputMuteButtons;
        public PushButton[] outputSoloButtons;
        public PushButton[] outputFxButtons;
        public StereoButton[] outputStereoButtons;
        /// <summary>
        /// Dual loop, phased array and speaker, in that order; MainModeChanged makes them behave as
        /// radio buttons and sends the chosen position.
        /// </summary>
        public PushButton[] mainModeButtons;
        public MainVuMeter mainVuA;
        public MainVuMeter mainVuB;
        /// <summary>
        /// Two-line loop A and loop B status written by ampStatus; clicking it opens the amp status
        /// dialog.
        /// </summary>
        public MixerLabel mainStatusMessages;

        /// <summary>
        /// Loaded once from embedded resources; its height also sets the row pitch (height + 120)
        /// used for knob rows, output rows and the side stereo strip.
        /// </summary>
        internal Bitmap inputKnobBmp;
        private Bitmap v48OnBmp;
        private Bitmap v48OffBmp;
        private Bitmap inputTypeAesBmp;
        private Bitmap inputTypeDanteBmp;
        private Bitmap inputTypeLineBmp;
        private Bitmap inputTypeMicBmp;
        private Bitmap trimOnBmp;
        private Bitmap trimOffBmp;
        private Bitmap muteOnBmp;
        private Bitmap muteOffBmp;
        private Bitmap soloOnBmp;
        private Bitmap soloOffBmp;
        private Bitmap fxOnBmp;
        private Bitmap fxOffBmp;
        private Bitmap inputFaderBmp;
        private Bitmap inputFaderKnobOffBmp;
        private Bitmap inputFaderKnobOnBmp;
        private Bitmap inputVuOnBmp;
        private Bitmap inputVuOffBmp;
        private Bitmap inputStereoOnBmp;
        private Bitmap inputStereoOffBmp;
        private Bitmap outputFaderBmp;
        private Bitmap outputFaderKnobOffBmp;
        private Bitmap outputFaderKnobOnBmp;
        private Bitmap outputVuOnBmp;
        private Bitmap outputVuOffBmp;
        private Bitmap outputStereoOnBmp;
        private Bitmap outputStereoOffBmp;
        private Bitmap logoBmp;
        private Bitmap mainDualLoopOnBmp;
        private Bitmap mainDualLoopOffBmp;
        private Bitmap mainPhasedArrayOnBmp;
        private Bitmap mainPhasedArrayOffBmp;
        private Bitmap mainSpeakersOnBmp;
        private Bitmap mainSpeakersOffBmp;
        private Bitmap mainVuABmp;
        private Bitmap mainVuBBmp;
        private Bitmap mainVuCenterBmp;
        private Bitmap labelBmp;
        private Bitmap ampConnectedState;
        /// <summary>
        /// Shown while the canvas is being panned; pbMain_MouseUp restores the default cursor.
        /// </summary>
        internal Cursor panCursor;

        /// <summary>
        /// Running averages of loop current updated by each loopcur reply and shown on the
        /// calibration form's readouts.
        /// </summary>
        public double loopCurAvg;
        public double loopCurBAvg;

        /// <summary>
        /// One parsed message: prefix is the first character, channels the hex channel digits
        /// between the prefix and '@' (empty when there is no '@'), item the lower-cased command
        /// name, values the text after the first ':' (null when there is no ':'). valid is used
        /// only by the two meter accumulators.
        /// </summary>
        private struct RxMessage
        {
            internal bool valid;
            internal char prefix;
            internal string channels;
            internal string item;
            internal string values;
        }
        /// <summary>
        /// Filled by RxMessageParser and drained by the task from RxThread; each Enqueue and
        /// Dequeue is done under a lock on the queue itself.
        /// </summary>
        private Queue<RxMessage> rxMessageQueue = new Queue<RxMessage>();
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne; because the task then drains the whole
        /// queue, several Sets before it wakes still cost a single pass.
        /// </summary>
        private AutoResetEvent rxMsgEvent = new AutoResetEvent(false);
        /// <summary>
        /// Peak-hold buffers of level characters; every ivu or ovu report in one drain raises them,
        /// and one merged report is applied at the end of the drain.
        /// </summary>
        private char[] inVuValues = new char[INPUT_COUNT];
        private char[] outVuValues = new char[OUTPUT_COUNT + 2]; // 4 output VU Meters + 2 VU Meters for Dual Loop Setup

        /// <summary>
        /// Source of the random levels shown while the meter demo runs.
        /// </summary>
        private Random vuRng;

        /// <summary>
        /// Builds everything in dependency order: settings are loaded before any appState value is
        /// read, the bitmaps before BuildMixerControls uses them as images and size references, and
        /// the editor forms last.
        /// </summary>
        internal MainForm()
        {
            InitializeComponent();
            this.Text = MainForm.APP_TITLEBAR_TEXT;
            // MouseWheel is attached here rather than with the designer's events; wheel input only
            // reaches pbMain while it has focus, which pbMain_MouseEnter takes.
            pbMain.MouseWheel += new MouseEventHandler(pbMain_MouseWheel);

            appState = new AppState(this);
            // Loaded before the controls are built, since BuildInputKnobs reads
            // appState.InputGraticuleColor for the graticule pen.
            appState.Load(this);

            // Starts the background task that drains incoming messages; it blocks on rxMsgEvent
            // until RxMessageParser queues something.
            RxThread();

            // Static, so every mixer control uses this same transport.
            MixerControl.MixerAmpInterface = ampInterface;

            ampState = new AmpState(this);

            MixerControl.PixelsPerInch = MainForm.PPI;

            // Every control's repaint request goes to RenderRequest, which chooses the canvas to
            // invalidate.
            MixerControl.RenderRequestEvent += new MixerControl.dRenderRequest(RenderRequest);

            LoadEmbeddedResources();

            // Relies on the bitmaps loaded by the previous call for every control image and for
            // the layout sizes.
            BuildMixerControls();

            // The editors are created only after the controls exist; RenderRequest tests them for
            // null because controls may request repaints before these assignments run.
            inputFxEditor = new InputFxEditorForm(this);

            outputFxEditor = new OutputFxEditorForm(this);

            calibrationForm = new CalibrationForm(this);

            inputTrimEditor = new InputTrimForm(this);

            vuRng = new Random();
        }

        /// <summary>
        /// Fits the canvas to pbMain as first laid out; pbMain_Resize refits after later size
        /// changes, such as the maximized state set in the designer.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            FitToCanvas();
        }

        /// <summary>
        /// Polling stops first so the status timer cannot use the interface after it is disposed;
        /// then the meters are closed and the receive task is told to exit, and the handler waits
        /// in a loop until that task has completed.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ampStatusTimer.Enabled = false;
            ampInterface.Dispose();
            foreach (InputVuMeter vu in inputVuMeters)
                vu.Close();

            foreach (OutputVuMeter vu in outputVuMeters)
                vu.Close();

            if (rxThreadTask != null)
            {
                // The flag is set before the event because the task reads it right after WaitOne
                // returns.
                exitRxThread = true;
                rxMsgEvent.Set();
                // Wait for thread exit
                do { } while (!rxThreadTask.IsCompleted);
            }
        }

        /// <summary>
        /// Splits one text message into an RxMessage and queues it; no item-specific work happens
        /// here. With a prefix character p, "p25@ivol:-60" gives prefix 'p', channels "25", item
        /// "ivol", values "-60", and "pstaamp:7" gives prefix 'p', empty channels, item "staamp",
        /// values "7". A message containing more than one '@' is dropped.
        /// </summary>
        public void RxMessageParser(string message)
        {
            RxMessage rxMessage = new RxMessage();

            rxMessage.channels = "";
            string[] section0 = message.Split('@');

            string[] section1;
            if (section0.Length == 1)
            {
                rxMessage.prefix = message[0];
                message = message.Substring(1);
                // A limit of 2 keeps every later ':' inside values, so a MAC address such as
                // 00:11:22:33:44:55 arrives whole.
                section1 = message.Split(new char[] { ':' }, 2);
            }
            else if (section0.Length == 2)
            {
                rxMessage.prefix = section0[0][0];
                section1 = section0[1].Split(new char[] { ':' }, 2);
                rxMessage.channels = section0[0].Substring(1);
            }
            else
                return;

            // Lower-cased so the ivu and ovu tests and the switch in ProcessRxMessage match
            // whatever case was sent; values keep their case.
            rxMessage.item = section1[0].Substring(0).ToLower();
            if (section1.Length == 2)
                rxMessage.values = section1[1];

            try
            {
                // The lock covers only the Enqueue, and the event is set afterwards, so the woken
                // task always finds this message already queued.
                lock (rxMessageQueue) rxMessageQueue.Enqueue(rxMessage);
                rxMsgEvent.Set();
            }
            catch (Exception e)
            {
                // A queuing failure is only logged; the message is lost.
                Console.WriteLine("rxMessageQueue Enqueue Error - {0} : {1}", e.GetType().ToString(), e.Message);
            }
        }

        private Task rxThreadTask;
        private bool exitRxThread;
        private RxMessage inVuMeterReport;
        private RxMessage outVuMeterReport;

        /// <summary>
        /// Starts the single consumer task. Each wake-up drains the whole queue: ivu and ovu
        /// reports are merged into peak values and applied once after the queue is empty, so a
        /// burst of meter reports costs one meter update, while every other message is applied in
        /// arrival order through ProcessRxMessage on this task's thread.
        /// </summary>
        private void RxThread()
        {
            // The merged reports keep these items so ProcessRxMessage sends them to its meter
            // branches.
            inVuMeterReport.item = "ivu";
            outVuMeterReport.item = "ovu";

            rxThreadTask = Task.Factory.StartNew(() =>
                {
                    while (true)
                    {
                        rxMsgEvent.WaitOne();
                        // Checked after every wake-up; FormClosing sets the flag and then signals
                        // the event.
                        if (exitRxThread)
                            return;

                        try
                        {
                            // Loops until the queue is empty, so messages queued while this pass
                            // runs are handled in the same pass.
                            while (rxMessageQueue.Count > 0)
                            {
                                RxMessage rxMsg;
                                lock (rxMessageQueue) rxMsg = rxMessageQueue.Dequeue();

                                if (rxMsg.item == "ivu")
                                {
                                    // The first ivu report of a drain resets the buffer to '0' and
                                    // marks the merged report for sending; later reports in the
                                    // same drain only raise values.
                                    if (!inVuMeterReport.valid)
                                    {
                                        for (int i = 0; i < inVuValues.Length; i++)
                                            inVuValues[i] = '0';

                                        inVuMeterReport.valid = true;
                                    }

                                    // Seven level characters, optionally followed by a two-digit
                                    // hex clip mask. Characters compare by code and '0'–'9' sort
                                    // below 'A'–'F', so the larger character is the higher level:
                                    // a buffered '9' and a new 'B' keep 'B'. A report of any other
                                    // length adds no levels but still marks the merged report.
                                    if (rxMsg.values.Length == 7 || rxMsg.values.Length == 9)
                                    {
                                        for (int i = 0; i < INPUT_COUNT; i++)
                                        {
                                            if (rxMsg.values[i] > inVuValues[i])
                                                inVuValues[i] = rxMsg.values[i];
                                        }
                                    }

                                    if (rxMsg.values.Length == 9)
                                    {
                                        // Bit i of the mask latches clipping on input i, e.g. mask
                                        // "05" sets Clipped on inputs 0 and 2; this is set
                                        // directly here rather than through the merged report.
                                        UInt32 mask = Convert.ToUInt32(rxMsg.values.Substring(7), 16);
                                        UInt32 bit = 0x1;
                                        for (int i = 0; i < INPUT_COUNT; i++)
                                        {
                                            if ((bit & mask) != 0)
                                                inputVuMeters[i].Clipped = true;

                                            bit <<= 1;
                                        }
                                    }
                                }
                                else
                                 if (rxMsg.item == "ovu")
                                {
                                    // Same peak-hold scheme as the input reports, on the six-slot
                                    // output buffer.
                                    if (!outVuMeterReport.valid)
                                    {
                                        for (int i = 0; i < outVuValues.Length; i++)
                                            outVuValues[i] = '0';

                                        outVuMeterReport.valid = true;
                                    }

                                    // Four output levels followed by main meters A and B; the
                                    // optional two mask digits cover only the four outputs.
                                    if (rxMsg.values.Length == 6 || rxMsg.values.Length == 8)
                                    {
                                        for (int i = 0; i < 6; i++)
                                        {
                                            if (rxMsg.values[i] > outVuValues[i])
                                                outVuValues[i] = rxMsg.values[i];
                                        }
                                    }

                                    if (rxMsg.values.Length == 8)
                                    {
                                        // Mask "0C", for example, latches clipping on outputs 2
                                        // and 3.
                                        UInt32 mask = Convert.ToUInt32(rxMsg.values.Substring(6), 16);
                                        UInt32 bit = 0x1;
                                        for (int i = 0; i < OUTPUT_COUNT; i++)
                                        {
                                            if ((bit & mask) != 0)
                                                outputVuMeters[i].Clipped = true;

                                            bit <<= 1;
                                        }
                                    }
                                }
                                else
                                    ProcessRxMessage(rxMsg);
                            }

                            // Each accumulator that saw a report in this drain is applied once
                            // with its peak string and then cleared, so the next drain starts from
                            // '0' again.
                            if (inVuMeterReport.valid)
                            {
                                inVuMeterReport.values = new string(inVuValues);
                                ProcessRxMessage(inVuMeterReport);
                                inVuMeterReport.valid = false;
                            }

                            if (outVuMeterReport.valid)
                            {
                                outVuMeterReport.values = new string(outVuValues);
                                ProcessRxMessage(outVuMeterReport);
                                outVuMeterReport.valid = false;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception ends the current drain; messages still queued are
                            // handled after the next Set.
                            Console.WriteLine("RxThread: Error processing message off queue - {0} : {1}", e.GetType().ToString(), e.Message);
                        }
                    }
                });
        }

        /// <summary>
        /// Applies one message on the receive task's thread. Channel characters are 1-based hex
        /// digits decoded by HexToInt, so '1' is index 0 and 'a' index 9, and an empty channel
        /// string addresses every channel of that kind. Controls receive the amp's raw numbers
        /// through DeviceValue; items with no case are ignored.
        /// </summary>
        private void ProcessRxMessage(RxMessage msg)
        {
            if (msg.item == "ivu")
            {
                // Each level character is passed as its character code, which the meters' device
                // translator DeviceValueToVu turns back into a hex digit value.
                for (int i = 0; i < INPUT_COUNT; i++)
                    this.inputVuMeters[i].DeviceValue = Convert.ToInt32(msg.values[i]);
            }
            else
             if (msg.item == "ovu")
            {
                int i;
                for (i = 0; i < OUTPUT_COUNT; i++)
                    this.outputVuMeters[i].DeviceValue = Convert.ToInt32(msg.values[i]);
                // After the loop i is 4, so characters 4 and 5 feed main meters A and B; their
                // translator DeviceValueToMainVuInternal subtracts 65, the code of 'A'.
                this.mainVuA.DeviceValue = Convert.ToInt32(msg.values[i++]);
                this.mainVuB.DeviceValue = Convert.ToInt32(msg.values[i]);
            }
            else
            {                
                int operand;
                switch (msg.item)
                {
                    // Version replies become "major.minor" text through GetVersion, e.g. "01023"
                    // is shown as 1.23.
                    case "verboot":
                        byte majorRev = 0;
                        byte minorRev = 0;
                        GetVersion(msg.values.ToCharArray(), ref majorRev, ref minorRev);
                        AboutBoxDialog.BootloaderVersion = String.Format("{0}.{1}", majorRev, minorRev);
                        break;

                    case "vercpu":
                        majorRev = 0;
                        minorRev = 0;
                        GetVersion(msg.values.ToCharArray(), ref majorRev, ref minorRev);
                        AboutBoxDialog.MainCPUVersion = String.Format("{0}.{1}", majorRev, minorRev);
                        break;

                    case "verdsp1":
                        majorRev = 0;
                        minorRev = 0;
                        GetVersion(msg.values.ToCharArray(), ref majorRev, ref minorRev);
                        AboutBoxDialog.DSP1Version = String.Format("{0}.{1}", majorRev, minorRev);
                        break;

                    case "verdsp2":
                        majorRev = 0;
                        minorRev = 0;
                        GetVersion(msg.values.ToCharArray(), ref majorRev, ref minorRev);
                        AboutBoxDialog.DSP2Version = String.Format("{0}.{1}", majorRev, minorRev);
                        break;

                    // The value is a decimal status word; ampStatus tests its bits and rewrites
                    // the status label.
                    case "staamp":
                        ampStatus(Convert.ToUInt32(msg.values));
                        break;

                    case "looptest":
                        // Channel '1' stores the loop A result; any other channel character stores
                        // loop B.
                        operand = HexToInt(msg.channels[0]);
                        if (operand == 1)
                            ampLoopATestResult = Convert.ToInt32(msg.values);
                        else
                            ampLoopBTestResult = Convert.ToInt32(msg.values);
                        break;
                    case "statempamp1":
                        amp1Temperature = Convert.ToInt32(msg.values);
                        break;

                    case "statempamp2":
                        amp2Temperature = Convert.ToInt32(msg.values);
                        break;

                    case "statempcodec":
                        ampTemperature = Convert.ToInt32(msg.values);
                        break;

                    // Stores each listed input's new type in ampState and mirrors it onto the
                    // visible controls; the previous type decides whether an open trim editor
                    // needs a full reload. Channel "3" with value 0, for example, sets type 0 for
                    // input index 2 and turns its type button to its first state.
                    case "itype":
                        for (int i = 0; i < msg.channels.Length; i++)
                        {
                            operand = HexToInt(msg.channels[i]) - 1;
                            int value = Convert.ToInt32(msg.values);

                            int prevType = ampState.inputTrimTypes[operand];
                            ampState.inputTrimTypes[operand] = value;

                            // Inputs 0 and 1: type 0 shows the button's first state and any other
                            // type its second.
                            if (operand == 0 || operand == 1)
                            {
                                if (value == 0)
                                    inputTypeButtons[operand].DeviceValue = 0;
                                else
                                    inputTypeButtons[operand].DeviceValue = 1;
                            }
                            else
                                if (operand == 2 || operand == 3)
                            {
                                // Inputs 2 and 3: type 0 is the button's first state; if the trim
                                // editor shows this input and the type has just changed to 0, its
                                // controls are reloaded from ampState for the new type.
                                if (value == 0)
                                {
                                    inputTypeButtons[operand].DeviceValue = 0;

                                    if (inputTrimEditor.Displayed(operand) && prevType != 0)
                                        inputTrimEditor.LoadControlValues(inputTrimButtons[operand], ampState.inputTrimValues, ampState.inputTrimTypes);
                                }
                                else
                                {
                                    inputTypeButtons[operand].DeviceValue = 1;

                                    if (inputTrimEditor.Displayed(operand))
                                    {
                                        // A change away from type 0 reloads the open editor;
                                        // between non-zero types only the editor's type button
                                        // moves, to value - 1, so type 3 selects its state at
                                        // index 2.
                                        if (prevType == 0)
                                            inputTrimEditor.LoadControlValues(inputTrimButtons[operand], ampState.inputTrimValues, ampState.inputTrimTypes);
                                        else
                                            inputTrimEditor.trimMicInputTypeButton.DeviceValue = value - 1;
                                    }
                                }
                            }
                            else
                                if (operand == 4 || operand == 5)
                            {
                                // Inputs 4 to 6 have no type button on the main canvas; their type
                                // reaches only an open trim editor.
                                if (inputTrimEditor.Displayed(operand))
                                {
                                    inputTrimEditor.trimLineInputTypeButton.DeviceValue = value;
                                }
                            }
                            else
                                if (operand == 6)
                            {
                                if (inputTrimEditor.Displayed(operand))
                                {
                                    inputTrimEditor.trimSpeakerInputTypeButton.DeviceValue = value;
                                }
                            }
                        }
                        break;

                    case "iphantom":
                        // With no channel list every input's 48V button is set, including the
                        // buttons that are hidden.
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                                this.input48vButtons[i].DeviceValue = Convert.ToInt32(msg.values);
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.input48vButtons[operand].DeviceValue = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    // The gain goes to the trim knob when the trim editor shows that input;
                    // otherwise it is stored in ampState, converted according to the stored trim
                    // type. An itype reply for the same input must therefore be applied first for
                    // the right conversion to be used; types other than 0, 1 and 3 leave the
                    // stored gain unchanged.
                    case "igain":
                        for (int i = 0; i < msg.channels.Length; i++)
                        {
                            operand = HexToInt(msg.channels[i]) - 1;

                            if (inputTrimEditor.Displayed(operand))
                                inputTrimEditor.trimGainKnob.DeviceValue = Convert.ToInt32(msg.values);
                            else
                            {
                                switch (ampState.inputTrimTypes[operand])
                                {
                                    case 0:     // Mic
                                        ampState.inputTrimValues[operand] = inputTrimEditor.MicTrimGainFromDeviceValue(Convert.ToInt32(msg.values));
                                        break;
                                    case 1:     // Pro Line
                                        ampState.inputTrimValues[operand] = inputTrimEditor.ProTrimGainFromDeviceValue(Convert.ToInt32(msg.values));
                                        break;
                                    case 3:     // Consumer Line
                                        ampState.inputTrimValues[operand] = inputTrimEditor.ConsumerTrimGainFromDeviceValue(Convert.ToInt32(msg.values));
                                        break;
                                }
                            }
                        }
                        break;

                    // Fader values arrive in tenths of a dB; the faders' device translator is
                    // DeviceValueToDb, which maps -60 to 749 on the 0–1000 scale.
                    case "ivol":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                                this.inputFaders[i].DeviceValue = Convert.ToInt32(msg.values);
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.inputFaders[operand].DeviceValue = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "imute":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                                this.inputMuteButtons[i].DeviceValue = Convert.ToInt32(msg.values);
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.inputMuteButtons[operand].DeviceValue = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    // Every effect item below follows this pattern: when the matching editor is
                    // displaying the channel, the value goes to that editor's control; otherwise
                    // it is converted to stored units and written into ampState. With no channel
                    // list each channel is tested the same way, so the displayed channel updates
                    // the editor and the rest update ampState.
                    case "ieqfb":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.eqFreqBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].eqFreqBase = inputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.eqFreqBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqBase = inputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "ieqf1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.eqFreqMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].eqFreqMid1 = inputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.eqFreqMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqMid1 = inputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "ieqft":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.eqFreqTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].eqFreqTreble = inputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.eqFreqTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqTreble = inputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "ieqb":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.eqGainBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].eqGainBase = inputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.eqGainBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].eqGainBase = inputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "ieq1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.eqGainMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].eqGainMid1 = inputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.eqGainMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].eqGainMid1 = inputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "ieqt":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.eqGainTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].eqGainTreble = inputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.eqGainTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].eqGainTreble = inputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "icpthr1":
                        // The threshold is stored on the 0–1000 fader scale through
                        // DeviceValueToDb, so a value of -60 is stored as 749.
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.compThresholdKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].compThreshold = DeviceValueToDb(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.compThresholdKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].compThreshold = DeviceValueToDb(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "icprat1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.compRatioKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].compRatio = inputFxEditor.CompRatioFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.compRatioKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].compRatio = inputFxEditor.CompRatioFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "icpatt1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.compAttackKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].compAttack = inputFxEditor.CompAttackFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.compAttackKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].compAttack = inputFxEditor.CompAttackFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "icprel1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.compReleaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].compRelease = inputFxEditor.CompReleaseFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.compReleaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].compRelease = inputFxEditor.CompReleaseFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "icpmak1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.compMakeupKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].compMakeup = inputFxEditor.CompMakeupFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.compMakeupKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].compMakeup = inputFxEditor.CompMakeupFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "ihpf":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                            {
                                if (inputFxEditor.Displayed(i))
                                    inputFxEditor.inputFilterButton.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[i].inHpFilter = Convert.ToInt32(msg.values);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (inputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    inputFxEditor.inputFilterButton.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.inputFxControls[HexToInt(msg.channels[i]) - 1].inHpFilter = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    // Names are applied exactly as received, without the trimming that locally
                    // typed names get.
                    case "iname":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < INPUT_COUNT; i++)
                                this.inputUserNames[i].Name = msg.values;
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.inputUserNames[operand].Name = msg.values;
                            }
                        }
                        break;

                    // Matrix knob items carry the input in the item name and the outputs in the
                    // channel list: "oivol3" with channels "12" sets inputKnobs[2,0] and
                    // inputKnobs[2,1]. BuildInputKnobs gives each knob the same split, item oivol
                    // plus its input digit and Index equal to its output.
                    case "oivol1":
                    case "oivol2":
                    case "oivol3":
                    case "oivol4":
                    case "oivol5":
                    case "oivol6":
                    case "oivol7":
                    case "oivol8":
                    case "oivol9":
                    case "oivola":
                    case "oivolb":
                    case "oivolc":
                        // Character 5 is the hex input digit that follows "oivol".
                        operand = HexToInt(msg.item[5]) - 1;
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                                this.inputKnobs[operand, i].DeviceValue = Convert.ToInt32(msg.values);
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                int outputIdx = HexToInt(msg.channels[i]) - 1;
                                this.inputKnobs[operand, outputIdx].DeviceValue = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "ovol":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                                this.outputFaders[i].DeviceValue = Convert.ToInt32(msg.values);
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.outputFaders[operand].DeviceValue = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "omute":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                                this.outputMuteButtons[i].DeviceValue = Convert.ToInt32(msg.values);
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.outputMuteButtons[operand].DeviceValue = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "oeqfb":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqFreqBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqFreqBase = outputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqFreqBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqBase = outputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oeqf1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqFreqMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqFreqMid1 = outputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqFreqMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqMid1 = outputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oeqft":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqFreqTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqFreqTreble = outputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqFreqTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqTreble = outputFxEditor.EqFreqFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oeqb":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqGainBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqGainBase = outputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqGainBaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqGainBase = outputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oeq1":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqGainMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqGainMid1 = outputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqGainMidKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqGainMid1 = outputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oeqt":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqGainTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqGainTreble = outputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqGainTrebleKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqGainTreble = outputFxEditor.EqGainFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;
                        
                    case "oeqfmc":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqFreqMetalCompKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqFreqMetalComp = outputFxEditor.EqFreqMcFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqFreqMetalCompKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqFreqMetalComp = outputFxEditor.EqFreqMcFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;
                
                    case "oeqmc":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.eqGainMetalCompKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].eqGainMetalComp = outputFxEditor.EqGainMcFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.eqGainMetalCompKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].eqGainMetalComp = outputFxEditor.EqGainMcFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oagchld":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.agcHoldKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].agcHold = outputFxEditor.AgcHoldFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.agcHoldKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].agcHold = outputFxEditor.AgcHoldFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oagcatt":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.agcAttackKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].agcAttack = outputFxEditor.AgcAttackFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.agcAttackKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].agcAttack = outputFxEditor.AgcAttackFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oagcrel":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.agcReleaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].agcRelease = outputFxEditor.AgcReleaseFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.agcReleaseKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].agcRelease = outputFxEditor.AgcReleaseFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oagcamt":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.agcAmountKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].agcAmount = outputFxEditor.AgcAmountFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.agcAmountKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].agcAmount = outputFxEditor.AgcAmountFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oagcpreset":
                        // In the editor the preset number selects which preset button is switched
                        // on; otherwise the number is stored as received.
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.presetButtons[Convert.ToInt32(msg.values)].DeviceValue = 1;
                                else
                                    ampState.outputFxControls[i].agcPreset = Convert.ToInt32(msg.values);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.presetButtons[Convert.ToInt32(msg.values)].DeviceValue = 1;
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].agcPreset = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "ohpf":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.filterHighPassButton.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].outHpFilter = Convert.ToInt32(msg.values);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.filterHighPassButton.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].outHpFilter = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "olpf":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.filterLowPassButton.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].outLpFilter = Convert.ToInt32(msg.values);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.filterLowPassButton.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].outLpFilter = Convert.ToInt32(msg.values);
                            }
                        }
                        break;

                    case "odly":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                            {
                                if (outputFxEditor.Displayed(i))
                                    outputFxEditor.delayKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[i].delay = outputFxEditor.OutputDelayFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                if (outputFxEditor.Displayed(HexToInt(msg.channels[i]) - 1))
                                    outputFxEditor.delayKnob.DeviceValue = Convert.ToInt32(msg.values);
                                else
                                    ampState.outputFxControls[HexToInt(msg.channels[i]) - 1].delay = outputFxEditor.OutputDelayFromDeviceValue(Convert.ToInt32(msg.values));
                            }
                        }
                        break;

                    case "oname":
                        if (msg.channels == "")
                        {
                            for (int i = 0; i < OUTPUT_COUNT; i++)
                                this.outputUserNames[i].Name = msg.values;
                        }
                        else
                        {
                            for (int i = 0; i < msg.channels.Length; i++)
                            {
                                operand = HexToInt(msg.channels[i]) - 1;
                                this.outputUserNames[operand].Name = msg.values;
                            }
                        }
                        break;

                    // Levels arrive in tenths, so "125" becomes 12.5; channel '1' sets loop A, any
                    // other channel loop B, and no channel sets both.
                    case "ocal":
                        if (msg.channels == "")
                        {
                            calibrationForm.OutputCalibrationLevelA = (Convert.ToDouble(msg.values)) / 10d;
                            calibrationForm.OutputCalibrationLevelB = (Convert.ToDouble(msg.values)) / 10d;
                        }
                        else
                        {
                            if (HexToInt(msg.channels[0]) == 1)
                                calibrationForm.OutputCalibrationLevelA = (Convert.ToDouble(msg.values)) / 10d;
                            else
                                calibrationForm.OutputCalibrationLevelB = (Convert.ToDouble(msg.values)) / 10d;
                        }
                        break;

                    case "loopmode":
                        // Values "1" to "3" switch on mode buttons 0 to 2, the same numbering
                        // MainModeChanged sends as Index + 1.
                        mainModeButtons[Convert.ToInt32(msg.values) - 1].InternalValue = 1;
                        break;

                    case "loopcur":
                        // Exactly four comma-separated fields are expected; any other count is
                        // ignored. Field 0 feeds the loop A average and field 2 the loop B
                        // average; fields 1 and 3 are not read.
                        string[] currents = msg.values.Split(',');
                        if (currents.Length != 4)
                            break;

                        PushButton p;

                        // In phased array mode the calibration form's phased array button applies,
                        // otherwise its loop button; that button's state picks the field: 0
                        // averages field 0, 1 averages field 2, and any other state updates both
                        // averages.
                        if (mainModeButtons[1].InternalValue == 1)
                            p = calibrationForm.calPhasedArrayButton;
                        else
                            p = calibrationForm.calLoopButton;

                        if (p.InternalValue == 0)
                        {
                            // With a previous average of 2.000 and field "40", the new average is
                            // (2.000 × 3 + 4.0) / 4 = 2.500; it is kept to three places and shown
                            // with two.
                            loopCurAvg = Math.Round(((loopCurAvg * (LOOP_SAMPLES - 1)) + (Convert.ToDouble(currents[0]) / 10)) / LOOP_SAMPLES, 3);
                            calibrationForm.calCurrentReadout.Name = String.Format("{0:0.00}", loopCurAvg);
                        }
                        else
                            if (p.InternalValue == 1)
                        {
                            loopCurAvg = Math.Round(((loopCurAvg * (LOOP_SAMPLES - 1)) + (Convert.ToDouble(currents[2]) / 10)) / LOOP_SAMPLES, 3);
                            calibrationForm.calCurrentReadout.Name = String.Format("{0:0.00}", loopCurAvg);
                        }
                        else
                        {
                            loopCurAvg = Math.Round(((loopCurAvg * (LOOP_SAMPLES - 1)) + (Convert.ToDouble(currents[0]) / 10)) / LOOP_SAMPLES, 3);
                            calibrationForm.calCurrentReadout.Name = String.Format("{0:0.00}", loopCurAvg);
                            loopCurBAvg = Math.Round(((loopCurBAvg * (LOOP_SAMPLES - 1)) + (Convert.ToDouble(currents[2]) / 10)) / LOOP_SAMPLES, 3);
                            calibrationForm.calCurrentLoopBReadout.Name = String.Format("{0:0.00}", loopCurBAvg);
                        }
                        break;

                    case "netasgip":
                        // Network replies are stored as text in the network information dialog;
                        // the values keep their ':' separators because RxMessageParser splits only
                        // at the first one.
                        NetworkInfo.AssignedIP = msg.values;
                        break;

                    case "netasgsubm":
                        NetworkInfo.AssignedSubnetMask = msg.values;
                        break;

                    case "netasggw":
                        NetworkInfo.AssignedGateway = msg.values;
                        break;

                    case "netmacaddr":
                        NetworkInfo.MacAddress = msg.values;
                        break;

                    case "dntasgip":
                        NetworkInfo.DanteAssignedIP = msg.values;
                        break;

                    case "dntasgsubm":
                        NetworkInfo.DanteAssignedSubnetMask = msg.values;
                        break;

                    case "dntasggw":
                        NetworkInfo.DanteAssignedGateway = msg.values;
                        break;

                    case "dntmacaddr":
                        NetworkInfo.DanteMacAddress = msg.values;
                        break;

                    case "dntname":
                        NetworkInfo.DanteName = msg.values;
                        break;

                    case "dntdefaultname":
                        NetworkInfo.DanteDefaultName = msg.values;
                        break;
                }
            }
        }

        /// <summary>
        /// Converts one hex digit of either case to 0–15; any other character gives -1, which
        /// callers that subtract 1 turn into index -2, so the message fails with an
        /// IndexOutOfRangeException caught in RxThread.
        /// </summary>
        internal static int HexToInt(char c)
        {
            int ret = -1;
            if (c >= '0' && c <= '9')
            {
                ret = c - '0';
            }
            else
             if (c >= 'a' && c <= 'f')
            {
                ret = c - 'a' + 10;
            }
            else
             if (c >= 'A' && c <= 'F')
            {
                ret = c - 'A' + 10;
            }

            return ret;
        }

        /// <summary>
        /// Loads the pan cursor and every bitmap from resources embedded in this assembly. Each
        /// name must match an embedded resource exactly: GetManifestResourceStream returns null for
        /// an unknown name, the Cursor or Bitmap constructor then fails, and the form cannot be
        /// built.
        /// </summary>
        private void LoadEmbeddedResources()
        {
            Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DORSALIN.Resources.PanCursor.cur");
            panCursor = new Cursor( manifestResourceStream );

            inputKnobBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputSilverKnob.bmp"));
            v48OnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.V48ButtonOn.bmp"));
            v48OffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.V48ButtonOff.bmp"));
            inputTypeAesBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputAes.bmp"));
            inputTypeDanteBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputDante.bmp"));
            inputTypeLineBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputBoostButtonLine.bmp"));
            inputTypeMicBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputBoostButtonMic.bmp"));
            trimOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.TrimButtonOn.bmp"));
            trimOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.TrimButtonOff.bmp"));
            muteOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.MuteButtonOn.bmp"));
            muteOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.MuteButtonOff.bmp"));
            soloOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.SoloButtonOn.bmp"));
            soloOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.SoloButtonOff.bmp"));
            fxOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.FxButtonOn.bmp"));
            fxOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.FxButtonOff.bmp"));
            inputFaderBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputFader.bmp"));
            inputFaderKnobOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputFaderKnobOff.bmp"));
            inputFaderKnobOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputFaderKnobOn.bmp"));
            inputVuOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputVuOn.bmp"));
            inputVuOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputVuOff.bmp"));
            inputStereoOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputStereoButtonOn.bmp"));
            inputStereoOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.InputStereoButtonOff.bmp"));
            outputFaderBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputFader.bmp"));
            outputFaderKnobOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputFaderKnobOff.bmp"));
            outputFaderKnobOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputFaderKnobOn.bmp"));
            outputVuOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputVuOn.bmp"));
            outputVuOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputVuOff.bmp"));
            outputStereoOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputStereoButtonOn.bmp"));
            outputStereoOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.OutputStereoButtonOff.bmp"));
            logoBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.PSLogo1.bmp"));
            mainDualLoopOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.DualLoopOn.bmp"));
            mainDualLoopOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.DualLoopOff.bmp"));
            mainPhasedArrayOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.PhasedArrayOn.bmp"));
            mainPhasedArrayOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.PhasedArrayOff.bmp"));
            mainSpeakersOnBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.SpeakerOn.bmp"));
            mainSpeakersOffBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.SpeakerOff.bmp"));
            mainVuABmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.MainVuA.bmp"));
            mainVuBBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.MainVuB.bmp"));
            mainVuCenterBmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.MainVuCenter.bmp"));
            ampConnectedState = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("DORSALIN.Resources.AmpConnectState.bmp"));
        }

        /// <summary>
        /// The order matters: input faders and meters must exist before BuildInputPhyNames sizes
        /// labelBmp from their boundaries, and BuildInputVuMeters reuses a pen that
        /// BuildInputFaders creates. labelBmp must exist before the output and user name labels,
        /// and the faders before the stereo buttons that link them. Every control must exist before
        /// BuildColumns places it. Stereo buttons are built for 7 / 2 = 3 input pairs and 4 / 2 = 2
        /// output pairs.
        /// </summary>
        private void BuildMixerControls()
        {
            BuildInputKnobs(INPUT_COUNT, OUTPUT_COUNT);
            BuildInput48VButtons(INPUT_COUNT);
            BuildInputTypeButtons(INPUT_COUNT);
            BuildInputTrimButtons(INPUT_COUNT);
            BuildInputMuteButtons(INPUT_COUNT);
            BuildInputSoloButtons(INPUT_COUNT);
            BuildInputFxButtons(INPUT_COUNT);
            BuildInputFaders(INPUT_COUNT);
            BuildInputVuMeters(INPUT_COUNT);
            BuildInputPhyNames(INPUT_COUNT);
            BuildInputStereoButtons(INPUT_COUNT / 2);
            BuildOutputFaders(OUTPUT_COUNT);
            BuildOutputVuMeters(OUTPUT_COUNT);
            BuildOutputPhyNames(OUTPUT_COUNT);
            BuildOutputMuteButtons(OUTPUT_COUNT);
            BuildOutputSoloButtons(OUTPUT_COUNT);
            BuildOutputFxButtons(OUTPUT_COUNT);
            BuildInputOutputUserNames(INPUT_COUNT, OUTPUT_COUNT);
            BuildOutputStereoButtons(OUTPUT_COUNT / 2);
            BuildMainControls();
            BuildColumns(INPUT_COUNT, OUTPUT_COUNT);
        }

        /// <summary>
        /// Turns a repaint request in logical units into the invalidation of one canvas: the first
        /// visible of the output effects editor, input effects editor, calibration form and trim
        /// editor, otherwise the main canvas. Each form converts with its own LogicalToClient, and
        /// the invalidation runs through that canvas's Invoke so requests raised on the receive
        /// task reach the UI control.
        /// </summary>
        internal void RenderRequest(Rectangle invalidRect)
        {
            if (outputFxEditor != null && outputFxEditor.Visible)
                outputFxEditor.pbMain.Invoke(delegate(PictureBox canvas) { canvas.Invalidate(outputFxEditor.LogicalToClient(invalidRect)); });
            else
                if (inputFxEditor != null && inputFxEditor.Visible)
                inputFxEditor.pbMain.Invoke(delegate(PictureBox canvas) { canvas.Invalidate(inputFxEditor.LogicalToClient(invalidRect)); });
            else
                if (calibrationForm != null && calibrationForm.Visible)
                calibrationForm.pbMain.Invoke(delegate(PictureBox canvas) { canvas.Invalidate(calibrationForm.LogicalToClient(invalidRect)); });
            else
                if (inputTrimEditor != null && inputTrimEditor.Visible)
                inputTrimEditor.pbMain.Invoke(delegate(PictureBox canvas) { canvas.Invalidate(inputTrimEditor.LogicalToClient(invalidRect)); });
            else
                pbMain.Invoke(delegate(PictureBox canvas) { canvas.Invalidate(LogicalToClient(invalidRect)); });
        }

        /// <summary>
        /// Finds a status strip item by its Name; an unknown name does nothing. A null text leaves
        /// the text as it is, and Color.HotPink leaves the colour as it is; both updates run
        /// through ssMain.Invoke.
        /// </summary>
        internal void SetStatusLabel(string itemName, string text, Color bgColor)
        {
            int i;
            for (i = 0; i < ssMain.Items.Count; i++)
            {
                if (ssMain.Items[i].Name == itemName)
                    break;
            }

            if (i >= ssMain.Items.Count)
                return;

            if (text != null)
                ssMain.Invoke(ss => ss.Items[i].Text = text);
            if (bgColor != Color.HotPink)
                ssMain.Invoke(ss => ss.Items[i].BackColor = bgColor);
        }

        /// <summary>
        /// Draws in logical units: the matrix scales by pageScale and then offsets by pageOffset,
        /// so client = logical × scale + offset, the same mapping as LogicalToClient. The clip
        /// rectangle is converted back to logical units and passed to each partition. All
        /// partitions draw their background pass before any draws its overlay pass, so content near
        /// a column edge is not covered by the neighbouring column's background in the margin they
        /// share.
        /// </summary>
        private void pbMain_Paint(object sender, PaintEventArgs pe)
        {
            gdiMutex.WaitOne();

            gdiMatrix.Reset();
            gdiMatrix.Translate(appState.currentView.pageOffset.X, appState.currentView.pageOffset.Y);
            gdiMatrix.Scale(appState.currentView.pageScale, appState.currentView.pageScale);

            pe.Graphics.Transform = gdiMatrix;
            pe.Graphics.SmoothingMode = appState.GraphicsQuality;

            Rectangle region = ClientToLogical(pe.ClipRectangle);

            foreach (CanvasPartition partition in partitionList)
                partition.Render(pe.Graphics, region, (int)ePass.Background);

            foreach (CanvasPartition partition in partitionList)
                partition.Render(pe.Graphics, region, (int)ePass.Overlay);

            gdiMutex.ReleaseMutex();
        }

        private void pbMain_Resize(object sender, EventArgs e)
        {
            // Any resize refits the whole canvas, replacing the current zoom and pan.
            FitToCanvas();
            pbMain.Invalidate();
        }

        /// <summary>
        /// Feeds random levels to the meters while the VuDemo setting is on; once it is off, the
        /// next tick stops the timer, and this handler never starts it again. Inputs and outputs
        /// get codes 50–64, which DeviceValueToVu turns into 2–16 (everything below 'A' has '0'
        /// subtracted), i.e. 126–1001; the main meters get 65–88, which DeviceValueToMainVuInternal
        /// turns into 0–23.
        /// </summary>
        private void vuDemoTimer_Tick(object sender, EventArgs e)
        {
            if (!appState.VuDemo)
            {
                vuDemoTimer.Stop();
                return;
            }

            for (int i = 0; i < INPUT_COUNT; i++)
                inputVuMeters[i].DeviceValue = 50 + (int)(15 * vuRng.NextDouble());
            for (int i = 0; i < OUTPUT_COUNT; i++)
                outputVuMeters[i].DeviceValue = 50 + (int)(15 * vuRng.NextDouble());
            mainVuA.DeviceValue = 65 + (int)(24 * vuRng.NextDouble());
            mainVuB.DeviceValue = 65 + (int)(24 * vuRng.NextDouble());
        }

        /// <summary>
        /// Requests a loopcur reply every 250 ms; the timer is enabled only while the calibration
        /// dialog is open, and each reply updates the averages in ProcessRxMessage.
        /// </summary>
        private void loopCurrentTimer_Tick(object sender, EventArgs e)
        {
            ampInterface.GetCommand("", "loopcur");
        }

        /// <summary>
        /// Every second, requests both loop test results, the status word and three temperatures;
        /// the replies arrive later through the receive task. An IOException shows an error in the
        /// status bar and disconnects, which also disables this timer; any other exception is
        /// logged and rethrown.
        /// </summary>
        private void ampStatusTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ampInterface.GetCommand("1", "looptest");
                ampInterface.GetCommand("2", "looptest");
                ampInterface.GetCommand("", "staamp");
                ampInterface.GetCommand("", "statempamp1");
                ampInterface.GetCommand("", "statempamp2");
                ampInterface.GetCommand("", "statempcodec");
            }
            catch (Exception e1)
            {
                if (e1 is IOException)
                {
                    SetStatusLabel("stsTxMessage", "Amp Interface Error", Color.FromArgb(255, 0, 0));
                    Amp_Disconnect();
                }
                else
                {
                    Console.WriteLine("Amp Interface Error - {0} : {1}", e1.GetType().ToString(), e1.Message);
                    throw (e1);
                }
            }
        }

        /// <summary>
        /// Builds the two status lines from the status word and the last loop test results. For
        /// each loop the first matching test wins: shutdown bit set gives Error; test in progress
        /// or reset gives Test In Progress; an open result gives Open; all three bits of the loop's
        /// mask (0x0E000000 for A, 0x00000E00 for B) set gives Warning; enabled bit clear gives
        /// Power Save; ready bit clear gives Warning; anything else gives OK. A loop whose shutdown
        /// bit is set therefore reads Error even while its test is running.
        /// </summary>
        private void ampStatus(UInt32 status)
        {
            string loopAMsg = "Loop A: ";
            string loopBMsg = "Loop B: ";

            ampLoopStatus = status;

            if ((status & AmpInterface.statusAmp1Shutdown) == AmpInterface.statusAmp1Shutdown)
                loopAMsg += "Error";
            else
                if ((ampLoopATestResult == (int)eLoopTestResult.IN_PROGRESS) || (ampLoopATestResult == (int)eLoopTestResult.RESET))
                loopAMsg += "Test In Progress";
            else
                if (ampLoopATestResult == (int)eLoopTestResult.OPEN)
                loopAMsg += "Open";
            else
                if ((status & 0x0E000000) == 0x0E000000)
                loopAMsg += "Warning";
            else
                if ((status & AmpInterface.statusAmp1Enabled) != AmpInterface.statusAmp1Enabled)
                loopAMsg += "Power Save";
            else
                if ((status & AmpInterface.statusAmp1Ready) != AmpInterface.statusAmp1Ready)
                loopAMsg += "Warning";
            else
                    loopAMsg += "OK";

            if ((status & AmpInterface.statusAmp2Shutdown) == AmpInterface.statusAmp2Shutdown)
                loopBMsg += "Error";
            else
                if ((ampLoopBTestResult == (int)eLoopTestResult.IN_PROGRESS) || (ampLoopBTestResult == (int)eLoopTestResult.RESET))
                loopBMsg += "Test In Progress";
            else
                if (ampLoopBTestResult == (int)eLoopTestResult.OPEN)
                loopBMsg += "Open";
            else
                if ((status & 0x00000E00) == 0x00000E00)
                loopBMsg += "Warning";
            else
                if ((status & AmpInterface.statusAmp2Enabled) != AmpInterface.statusAmp2Enabled)
                loopBMsg += "Power Save";
            else
                if ((status & AmpInterface.statusAmp2Ready) != AmpInterface.statusAmp2Ready)
                loopBMsg += "Warning";
            else
                loopBMsg += "OK";

            mainStatusMessages.Name = loopAMsg + "\r\n" + loopBMsg;
        }

        /// <summary>
        /// Creates the 7 × 4 matrix of level knobs. The RotoryKnob settings made first are static
        /// and apply to every knob. Each knob names its input through ItemString, "oivol" plus the
        /// input number in hex (input index 9 gives "oivolA"), and its output through Index, which
        /// ControlValueChanged sends as the channel. Knobs share the faders' 0–1000 scale and
        /// translators and start at 0, shown as -INF.
        /// </summary>
        private void BuildInputKnobs(int inputCount, int outputCount)
        {
            RotoryKnob.ReadoutFont = new System.Drawing.Font("Arial", 22, System.Drawing.FontStyle.Bold);
            RotoryKnob.ReadoutBrush = new SolidBrush(Color.White);
            RotoryKnob.ShowGraticule = true;
            RotoryKnob.SetGraticuleFactors(135, 45, inputKnobBmp.Width / 2, 5);
            inputKnobs = new RotoryKnob[inputCount, outputCount];
            InputTickAdjustPen = new Pen(Color.FromArgb(255, 0, 0), 9);
            InputTickAdjustPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            InputTickAdjustPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            // Cloned so the idle pen can take its own colour without changing the adjust pen it
            // was copied from.
            InputTickIdlePen = (Pen)InputTickAdjustPen.Clone();
            InputTickIdlePen.Color = Color.FromArgb(0, 0, 0);
            graticulePen = new Pen(appState.InputGraticuleColor, 5);
            graticulePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            graticulePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            for (int i = 0; i < inputCount; i++)
            {
                for (int j = 0; j < outputCount; j++)
                {
                    var knob = new RotoryKnob();
                    knob.Index = j;
                    knob.ItemString = String.Format("oivol{0}", (i + 1).ToString("X"));
                    knob.AddImage(inputKnobBmp);
                    knob.TickAdjustPen = InputTickAdjustPen;
                    knob.TickIdlePen = InputTickIdlePen;
                    knob.GraticulePen = graticulePen;
                    knob.SetRange(0, 1000);
                    knob.InternalValue = 0;
                    knob.AdjustType = ControlAdjustType.Vertical;
                    knob.SetTick(RotoryKnob.eTickStyle.Triangle, 0.34f, 0.43f);
                    knob.XlateToUserValue = IntDbFsToUserValue;
                    knob.XlateFromUserValue = UserValueToIntDbFS;
                    knob.XlateToDeviceValue = IntDbFsDeviceValue;
                    knob.XlateFromDeviceValue = DeviceValueToDb;
                    knob.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);
                    knob.DoubleClickEvent += new MixerControl.dDoubleClick(LaunchValueEntryForm);
                    // Only the first two output rows of knobs start visible; MainModeChanged later
                    // hides row 1 in phased array mode and shows it again otherwise.
                    knob.Visible = (j < 2);

                    inputKnobs[i, j] = knob;
                }
            }
        }

        /// <summary>
        /// The 48V buttons start hidden; InputTypeValueChanged shows them on inputs 2 and 3 when
        /// those inputs are switched to microphone.
        /// </summary>
        private void BuildInput48VButtons(int inputCount)
        {
            input48vButtons = new PushButton[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.ItemString = "iphantom";
                button.AddImage(v48OffBmp);
                button.AddImage(v48OnBmp);
                button.AddTile("OFF"); // 0 - OFF
                button.AddTile("ON"); // 1 - ON
                button.SetRange(0, 1);
                button.InternalValue = 0;

                button.AdjustType = ControlAdjustType.Toggle;
                button.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);

                button.Visible = false;

                input48vButtons[i] = button;
            }
        }

        /// <summary>
        /// Inputs 0 and 1 choose between two digital sources and start at 0; the others choose
        /// microphone (0) or line (1) and start at line. InputTypeValueChanged is attached before
        /// ControlValueChanged, and handlers run in the order attached, so ampState and the linked
        /// button change before the itype command is sent. Only inputs 0 to 3 show this button.
        /// </summary>
        private void BuildInputTypeButtons(int inputCount)
        {
            inputTypeButtons = new PushButton[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.ItemString = "itype";
                button.SetRange(0, 1);
                if (i == 0 || i == 1)
                {
                    button.AddImage(inputTypeAesBmp);
                    button.AddImage(inputTypeDanteBmp);
                    button.AddTile("AES"); // 0 - S/PDIF (AES)
                    button.AddTile("Dante"); // 1 - Dante
                    button.InternalValue = 0;
                }
                else
                {
                    button.AddImage(inputTypeMicBmp);
                    button.AddImage(inputTypeLineBmp);
                    button.AddTile("MIC"); // 0 - Mic
                    button.AddTile("LINE"); // 1 - Line
                    button.InternalValue = 1;
                }

                button.AdjustType = ControlAdjustType.Toggle;
                button.ValueChangeEvent += new MixerControl.dValueChange(InputTypeValueChanged);
                button.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);
                
                button.Visible = (i == 0 || i == 1 || i == 2 || i == 3);

                inputTypeButtons[i] = button;
            }
        }

        /// <summary>
        /// Trim buttons have no ItemString and no value handler, so they send nothing; a click
        /// opens the trim editor, and only inputs 2 to 6 show one.
        /// </summary>
        private void BuildInputTrimButtons(int inputCount)
        {
            inputTrimButtons = new PushButton[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.AddImage(trimOffBmp);
                button.AddImage(trimOnBmp);
                button.AddTile("Trim"); // 0 - OFF
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.ButtonClickEvent += new MixerControl.dButtonClick(InputTrimButtonClicked);
                button.Visible = (i >= 2);

                inputTrimButtons[i] = button;
            }
        }

        /// <summary>
        /// InputMuteValueChanged runs first, clearing solo and copying to a linked partner;
        /// ControlValueChanged then sends imute for this input.
        /// </summary>
        private void BuildInputMuteButtons(int inputCount)
        {
            inputMuteButtons = new PushButton[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.ItemString = "imute";
                button.AddImage(muteOffBmp);
                button.AddImage(muteOnBmp);
                button.AddTile("OFF"); // 0 - OFF
                button.AddTile("ON"); // 1 - ON
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.ValueChangeEvent += new MixerControl.dValueChange(InputMuteValueChanged);
                button.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);

                inputMuteButtons[i] = button;
            }
        }

        /// <summary>
        /// Solo has no ItemString and no sending handler; InputSoloValueChanged carries it out by
        /// setting the mute buttons, whose changes are sent.
        /// </summary>
        private void BuildInputSoloButtons(int inputCount)
        {
            inputSoloButtons = new PushButton[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.AddImage(soloOffBmp);
                button.AddImage(soloOnBmp);
                button.AddTile("OFF"); // 0 - OFF
                button.AddTile("ON"); // 1 - ON
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.ValueChangeEvent += new MixerControl.dValueChange(InputSoloValueChanged);
                inputSoloButtons[i] = button;
            }
        }

        /// <summary>
        /// ItemString here names the channel kind rather than an amp item; with no value handler
        /// these buttons send nothing, and a click opens the input effects editor.
        /// </summary>
        private void BuildInputFxButtons(int inputCount)
        {
            inputFxButtons = new PushButton[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.ItemString = "Input";
                button.AddImage(fxOffBmp);
                button.AddImage(fxOnBmp);
                button.AddTile("FX"); // 0 - OFF
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.ButtonClickEvent += new MixerControl.dButtonClick(InputFxButtonClicked);

                inputFxButtons[i] = button;
            }
        }

        /// <summary>
        /// The InputFader settings made first are static and shared by all input faders. Faders
        /// start at 750, which IntDbFsToUserValue shows as -6.0 and IntDbFsDeviceValue sends as
        /// -60.
        /// </summary>
        private void BuildInputFaders(int inputCount)
        {
            InputFader.ButtonOffImage = inputFaderKnobOffBmp;
            InputFader.ButtonOnImage = inputFaderKnobOnBmp;
            InputFader.ReadoutFont = new Font("Arial", 20, FontStyle.Bold);
            InputFader.IncrLinePen = new Pen(Color.FromArgb(160, 160, 160), 3);
            InputFader.IncrLinePen.StartCap = LineCap.Round;
            InputFader.IncrLinePen.EndCap = LineCap.Round;
            InputFader.TextBrush = new SolidBrush(Color.FromArgb(160, 160, 160));
            InputFader.IncrLineFont = new Font("Arial", 12);
            inputFaders = new InputFader[inputCount];
            
            for (int i = 0; i < inputCount; i++)
            {
                var fader = new InputFader();
                fader.Index = i;
                fader.ItemString = "ivol";
                fader.AddImage(inputFaderBmp);
                fader.XlateToUserValue = IntDbFsToUserValue;
                fader.XlateFromUserValue = UserValueToIntDbFS;
                fader.XlateToDeviceValue = IntDbFsDeviceValue;
                fader.XlateFromDeviceValue = DeviceValueToDb;
                fader.SetRange(0, 1000);
                fader.InternalValue = 750;
                fader.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);
                fader.DoubleClickEvent += new MixerControl.dDoubleClick(LaunchValueEntryForm);
                inputFaders[i] = fader;
            }

            // Pairs neighbours (0,1), (2,3), (4,5); with seven inputs the last pass is i = 5, so
            // input 6 keeps no buddy.
            for (int i = 1; i < inputCount; i += 2)
            {
                inputFaders[i - 1].StereoBuddy = inputFaders[i];
                inputFaders[i].StereoBuddy = inputFaders[i - 1];
            }
        }

        /// <summary>
        /// Meters only receive values: they get a device translator from level character to the
        /// 0–1000 scale but no XlateToDeviceValue and no value handler. The VuMeter settings made
        /// first are static and shared with the output meters built later, and IncrLinesPen reuses
        /// the pen BuildInputFaders created, so faders must be built first.
        /// </summary>
        private void BuildInputVuMeters(int inputCount)
        {
            VuMeter.Parent = this;
            VuMeter.IncrLinesPen = InputFader.IncrLinePen;
            VuMeter.DarkRedBrush = new SolidBrush(Color.FromArgb(80, 0, 0));
            VuMeter.DarkYellowBrush = new SolidBrush(Color.FromArgb(128, 128, 0));
            VuMeter.DarkGreenBrush = new SolidBrush(Color.FromArgb(0, 64, 0));
            InputVuMeter.TextBrush = new SolidBrush(Color.FromArgb(160, 160, 160));
            InputVuMeter.IncrLineFont = new Font("Arial", 12);
            inputVuMeters = new InputVuMeter[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var vu = new InputVuMeter();
                vu.Index = i;
                vu.AddImage(inputVuOffBmp);
                vu.AddImage(inputVuOnBmp);
                vu.SetRange(0, 1000);
                vu.InternalValue = 0;
                vu.XlateToUserValue = IntDbFsToUserValue;
                vu.XlateFromUserValue = UserValueToIntDbFS;
                vu.XlateFromDeviceValue = DeviceValueToVu;
                vu.ClipThreshold = "0";
                vu.ClippingBehavior = VuMeter.eClipping.AutoReset;
                inputVuMeters[i] = vu;
            }
        }

        private void BuildInputPhyNames(int inputCount)
        {
            Pen borderPen = new Pen(Color.LightGray, 3);
            // The bitmap is the combined width of the first input fader and meter less 3, by 60;
            // it is shared by every physical and user name label of inputs and outputs.
            labelBmp = new Bitmap(inputFaders[0].Boundary.Width + inputVuMeters[0].Boundary.Width - 3, 60);
            SolidBrush brush = new SolidBrush(Color.Gray);

            inputPhyNames = new MixerLabel[inputCount];

            for (int i = 0; i < inputCount; i++)
            {
                var label = new MixerLabel();
                label.Index = i;
                label.BorderPen = borderPen;
                label.TextBrush = brush;
                label.TextFont = labelFontSm;
                label.AddImage(labelBmp);
                label.SetRange(0, 1);
                label.InternalValue = 0;
                label.Name = defaultInputNames[i];
                inputPhyNames[i] = label;
            }
        }

        /// <summary>
        /// One button per input pair, named "Input 1/2", "Input 3/4" and "Input 5/6" from the
        /// 1-based numbers i × 2 + 1 and i × 2 + 2.
        /// </summary>
        private void BuildInputStereoButtons(int inputCount)
        {
            inputStereoButtons = new StereoButton[inputCount];
            
            for (int i = 0; i < inputCount; i++)
            {
                var button = new StereoButton();
                button.Index = i;
                button.AddImage(inputStereoOffBmp);
                button.AddImage(inputStereoOnBmp);
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.Name = "Input " + (i * 2 + 1).ToString() + "/" + (i * 2 + 2).ToString();
                button.LeftFader = inputFaders[i * 2];
                button.RightFader = inputFaders[i * 2 + 1];
                button.ButtonClickEvent += new MixerControl.dButtonClick(InputStereoButtonClicked);
                inputStereoButtons[i] = button;
            }
        }

        /// <summary>
        /// Same scale, translators and starting value 750 as the input faders; outputs pair as
        /// (0,1) and (2,3).
        /// </summary>
        private void BuildOutputFaders(int outputCount)
        {
            OutputFader.ButtonOffImage = outputFaderKnobOffBmp;
            OutputFader.ButtonOnImage = outputFaderKnobOnBmp;
            OutputFader.ReadoutFont = new Font("Arial", 20, FontStyle.Bold);

            outputFaders = new OutputFader[outputCount];

            for (int i = 0; i < outputCount; i++)
            {
                var fader = new OutputFader();
                fader.Index = i;
                fader.ItemString = "ovol";
                fader.AddImage(outputFaderBmp);
                fader.XlateToUserValue = IntDbFsToUserValue;
                fader.XlateFromUserValue = UserValueToIntDbFS;
                fader.XlateToDeviceValue = IntDbFsDeviceValue;
                fader.XlateFromDeviceValue = DeviceValueToDb;
                fader.SetRange(0, 1000);
                fader.InternalValue = 750;
                fader.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);
                fader.DoubleClickEvent += new MixerControl.dDoubleClick(LaunchValueEntryForm);

                outputFaders[i] = fader;
            }

            for (int i = 1; i < outputCount; i += 2)
            {
                outputFaders[i - 1].StereoBuddy = outputFaders[i];
                outputFaders[i].StereoBuddy = outputFaders[i - 1];
            }
        }

        /// <summary>
        /// Relies on the static VuMeter settings made in BuildInputVuMeters.
        /// </summary>
        private void BuildOutputVuMeters(int outputCount)
        {
            outputVuMeters = new OutputVuMeter[outputCount];

            for (int i = 0; i < outputCount; i++)
            {
                var vu = new OutputVuMeter();
                vu.Index = i;
                vu.AddImage(outputVuOffBmp);
                vu.AddImage(outputVuOnBmp);
                vu.SetRange(0, 1000);
                vu.InternalValue = 0;
                vu.XlateToUserValue = IntDbFsToUserValue;
                vu.XlateFromUserValue = UserValueToIntDbFS;
                vu.XlateFromDeviceValue = DeviceValueToVu;
                vu.ClipThreshold = "0";
                vu.ClippingBehavior = VuMeter.eClipping.AutoReset;
                outputVuMeters[i] = vu;
            }
        }

        private void BuildOutputMuteButtons(int outputCount)
        {
            outputMuteButtons = new PushButton[outputCount];

            for (int i = 0; i < outputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.ItemString = "omute";
                button.AddImage(muteOffBmp);
                button.AddImage(muteOnBmp);
                button.AddTile("OFF"); // 0 - OFF
                button.AddTile("ON"); // 1 - ON
                button.SetRange(0, 1);
                button.InternalValue = 0;

                button.AdjustType = ControlAdjustType.Toggle;
                button.ValueChangeEvent += new MixerControl.dValueChange(OutputMuteValueChanged);
                button.ValueChangeEvent += new MixerControl.dValueChange(ControlValueChanged);

                outputMuteButtons[i] = button;
            }
        }

        private void BuildOutputSoloButtons(int outputCount)
        {
            outputSoloButtons = new PushButton[outputCount];

            for (int i = 0; i < outputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.AddImage(soloOffBmp);
                button.AddImage(soloOnBmp);
                button.AddTile("OFF"); // 0 - OFF
                button.AddTile("ON"); // 1 - ON
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.ValueChangeEvent += new MixerControl.dValueChange(OutputSoloValueChanged);
                outputSoloButtons[i] = button;
            }
        }

        private void BuildOutputFxButtons(int outputCount)
        {
            outputFxButtons = new PushButton[outputCount];

            for (int i = 0; i < outputCount; i++)
            {
                var button = new PushButton();
                button.Index = i;
                button.ItemString = "Output";
                button.AddImage(fxOffBmp);
                button.AddImage(fxOnBmp);
                button.AddTile("FX"); // 0 - OFF
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.ButtonClickEvent += new MixerControl.dButtonClick(OutputFxButtonClicked);

                outputFxButtons[i] = button;
            }
        }

        /// <summary>
        /// Output labels share labelBmp. After output 1's label an extra hidden label with its own
        /// bitmap of the same size is made; MainModeChanged shows it in phased array mode, where
        /// output 1's fader, solo and effects buttons are hidden.
        /// </summary>
        private void BuildOutputPhyNames(int outputCount)
        {
            outputPhyNames = new MixerLabel[outputCount];

            SolidBrush textBrush = new SolidBrush(Color.Black);
            Pen borderPen = new Pen(Color.LightGray, 3);

            for (int i = 0; i < outputCount; i++)
            {
                var label = new MixerLabel();
                label.Index = i;
                label.BorderPen = borderPen;
                label.TextBrush = textBrush;
                label.TextFont = labelFontSm;
                label.AddImage(labelBmp);
                label.SetRange(0, 1);
                label.InternalValue = 0;
                label.Name = defaultOutputNames[i];

                outputPhyNames[i] = label;

                if (i == 1)
                {
                    label = new MixerLabel();
                    label.Index = 0;
                    label.BorderPen = borderPen;
                    label.TextBrush = textBrush;
                    label.TextFont = labelFontSm;
                    Bitmap bmp = new Bitmap(inputFaders[0].Boundary.Width + inputVuMeters[0].Boundary.Width - 3, 60);
                    label.AddImage(bmp);
                    label.SetRange(0, 1);
                    label.InternalValue = 0;
                    label.Name = "Slave to Loop A";
                    label.Visible = false;
                    outputSlaveMessage = label;
                }
            }
        }

        /// <summary>
        /// Two buttons, "Output 1/2" and "Output 3/4", each linking a fader pair stacked top and
        /// bottom in the output column.
        /// </summary>
        private void BuildOutputStereoButtons(int outputCount)
        {
            outputStereoButtons = new StereoButton[outputCount];
            
            for (int i = 0; i < outputCount; i++)
            {
                var button = new StereoButton();
                button.Index = i;
                button.AddImage(outputStereoOffBmp);
                button.AddImage(outputStereoOnBmp);
                button.SetRange(0, 1);
                button.InternalValue = 0;
                button.AdjustType = ControlAdjustType.Toggle;
                button.Name = "Output " + (i * 2 + 1).ToString() + "/" + (i * 2 + 2).ToString();
                button.TopFader = outputFaders[i * 2];
                button.BottomFader = outputFaders[i * 2 + 1];
                button.ButtonClickEvent += new MixerControl.dButtonClick(OutputStereoButtonClicked);
                outputStereoButtons[i] = button;
            }
        }

        /// <summary>
        /// Input labels use light grey text and border, output labels black; a click on either
        /// opens a name entry dialog. The default names are assigned only after both arrays exist,
        /// because InputNameChanged and OutputNameChanged, attached here, each read the other array
        /// when building knob names.
        /// </summary>
        private void BuildInputOutputUserNames(int inputCount, int outputCount)
        {
            inputUserNames = new MixerLabel[inputCount];
            outputUserNames = new MixerLabel[outputCount];

            SolidBrush whiteBrush = new SolidBrush(Color.LightGray);
            SolidBrush blackBrush = new SolidBrush(Color.Black);
            Pen borderPen = new Pen(Color.LightGray, 5);

            for (int i = 0; i < inputCount; i++)
            {
                var name = new MixerLabel();
                name.Index = i;
                name.ItemString = "iname";
                name.BorderPen = borderPen;
                name.TextFont = labelFontLg;
                name.TextBrush = whiteBrush;
                name.AddImage(labelBmp);
                name.HasBorder = true;
                name.SetRange(0, 1);
                name.InternalValue = 0;
                name.NameChangeEvent += new MixerControl.dNameChange(InputNameChanged);
                name.ButtonClickEvent += new MixerControl.dButtonClick(InputNameClicked);
                inputUserNames[i] = name;
            }

            // A new pen, so the input labels keep their light grey border.
            borderPen = new Pen(Color.Black, 5);

            for (int i = 0; i < outputCount; i++)
            {
                var name = new MixerLabel();
                name.Index = i;
                name.ItemString = "oname";
                name.BorderPen = borderPen;
                name.TextFont = labelFontLg;
                name.TextBrush = blackBrush;
                name.AddImage(labelBmp);
                name.HasBorder = true;
                name.SetRange(0, 1);
                name.InternalValue = 0;
                name.NameChangeEvent += new MixerControl.dNameChange(OutputNameChanged);
                name.ButtonClickEvent += new MixerControl.dButtonClick(OutputNameClicked);
                outputUserNames[i] = name;
            }

            for (int i = 0; i < inputCount; i++)
                inputUserNames[i].Name = defaultInputNames[i];

            for (int i = 0; i < outputCount; i++)
                outputUserNames[i].Name = defaultOutputNames[i];
        }

        /// <summary>
        /// Dual loop (Index 0) starts selected. Each mode button uses item loopmode;
        /// MainModeChanged sends Index + 1, matching the loopmode reply handled in
        /// ProcessRxMessage. The two main meters use a 0–24 scale with 24 bars, and their
        /// thresholds are in user units, which UserValueToMainVuInternal maps as v / 3 + 20: "6" is
        /// 22, "-15" is 15 and "12" is 24.
        /// </summary>
        private void BuildMainControls()
        {
            mainModeButtons = new PushButton[3];

            var button = new PushButton();
            button.Index = 0;
            button.AddImage(mainDualLoopOffBmp);
            button.AddImage(mainDualLoopOnBmp);
            button.AddTile("OFF"); // 0 - OFF
            button.AddTile("ON"); // 1 - ON
            button.SetRange(0, 1);
            button.AdjustType = ControlAdjustType.Toggle;
            button.ItemString = "loopmode";
            button.InternalValue = 1;
            button.Name = "Dual Loop";
            button.ValueChangeEvent += new MixerControl.dValueChange(MainModeChanged);
            mainModeButtons[0] = button;

            button = new PushButton();
            button.Index = 1;
            button.AddImage(mainPhasedArrayOffBmp);
            button.AddImage(mainPhasedArrayOnBmp);
            button.AddTile("OFF"); // 0 - OFF
            button.AddTile("ON"); // 1 - ON
            button.SetRange(0, 1);
            button.AdjustType = ControlAdjustType.Toggle;
            button.ItemString = "loopmode";
            button.InternalValue = 0;
            button.Name = "Phased Array";
            button.ValueChangeEvent += new MixerControl.dValueChange(MainModeChanged);
            mainModeButtons[1] = button;

            button = new PushButton();
            button.Index = 2;
            button.AddImage(mainSpeakersOffBmp);
            button.AddImage(mainSpeakersOnBmp);
            button.AddTile("OFF"); // 0 - OFF
            button.AddTile("ON"); // 1 - ON
            button.SetRange(0, 1);
            button.AdjustType = ControlAdjustType.Toggle;
            button.ItemString = "loopmode";
            button.InternalValue = 0;
            button.Name = "Speaker";
            button.ValueChangeEvent += new MixerControl.dValueChange(MainModeChanged);
            mainModeButtons[2] = button;
            
            mainVuA = new MainVuMeter();
            mainVuA.Index = 0;
            mainVuA.AddImage(mainVuABmp);
            mainVuA.AddImage(mainVuABmp);
            mainVuA.SetRange(0, 24);
            mainVuA.InternalValue = 0;
            mainVuA.XlateToUserValue = MainVuInternalToUserValue;
            mainVuA.XlateFromUserValue = UserValueToMainVuInternal;
            mainVuA.XlateFromDeviceValue = DeviceValueToMainVuInternal;
            mainVuA.NumOfBars = 24;
            mainVuA.RedThreshold = "6";
            mainVuA.YellowThreshold = "-15";
            mainVuA.ClipThreshold = "12";

            mainVuB = new MainVuMeter();
            mainVuB.Index = 0;
            mainVuB.AddImage(mainVuBBmp);
            mainVuB.AddImage(mainVuBBmp);
            mainVuB.SetRange(0, 24);
            mainVuB.InternalValue = 0;
            mainVuB.XlateToUserValue = MainVuInternalToUserValue;
            mainVuB.XlateFromUserValue = UserValueToMainVuInternal;
            mainVuB.XlateFromDeviceValue = DeviceValueToMainVuInternal;
            mainVuB.NumOfBars = 24;
            mainVuB.RedThreshold = "6";
            mainVuB.YellowThreshold = "-15";
            mainVuB.ClipThreshold = "12";
            mainVuB.Yoffset = -12;

            SolidBrush textBrush = new SolidBrush(Color.Black);
            Pen borderPen = new Pen(Color.Black, 5);
            // The status label gets its own 500 × 120 bitmap, larger than labelBmp, to hold two
            // lines of text.
            Bitmap bmp = new Bitmap(500, 120);

            mainStatusMessages = new MixerLabel();
            mainStatusMessages.Index = 0;
            mainStatusMessages.ItemString = "status";
            mainStatusMessages.BorderPen = borderPen;
            mainStatusMessages.TextFont = labelFontLg;
            mainStatusMessages.TextBrush = textBrush;
            mainStatusMessages.AddImage(bmp);
            mainStatusMessages.HasBorder = true;
            mainStatusMessages.SetRange(0, 1);
            mainStatusMessages.InternalValue = 0;
            mainStatusMessages.Name = "";
            mainStatusMessages.ButtonClickEvent  += new MixerControl.dButtonClick(ampStatusClicked);
        }

        /// <summary>
        /// Places every control on the logical canvas. Positions passed to AddControl are relative
        /// to the partition. Each input column is columnWidth wide and (knob height + 120) × 4 +
        /// 860 tall, and column i starts at i × (columnWidth - COLUMN_MARGIN), so neighbours
        /// overlap by 40. The output column follows the last input column; one stereo strip runs
        /// under all columns and another down the right side of the output column.
        /// </summary>
        private void BuildColumns(int inputCount, int outputCount)
        {
            CanvasPartition.PartitionMargin = COLUMN_MARGIN;
            CanvasPartition.BorderPen = new Pen(Color.Black, 8);

            // For example, a 200-unit knob bitmap gives a row pitch of 320 and a column 320 × 4 +
            // 860 = 2140 tall.
            int columnHeight = (inputKnobBmp.Height + 120) * outputCount + 80 + 80 + 700;
            int columnWidth = inputFaderBmp.Width + inputVuOffBmp.Width + 80;
            Size size = new Size(columnWidth, columnHeight);
            matrixBgBrush = new SolidBrush(inputKnobBmp.GetPixel(0, 0));
            InputPartition.HorizontalLinePen = new Pen(Color.FromArgb(144, 144, 144), 8);
            InputPartition.KnobHeight = inputKnobBmp.Height + 120;
            InputPartition.InputBgColor = new SolidBrush(inputFaderBmp.GetPixel(0, 0));

            int x;
            int y;
            for (int i = 0; i < inputCount; i++)
            {
                var inputCol = new InputPartition();
                inputCol.BgColor = matrixBgBrush;
                // Column 3, for example, starts at 3 × (columnWidth - 40).
                inputCol.Location = new Point(i * (columnWidth - COLUMN_MARGIN), 0);
                inputCol.Size = size;

                x = size.Width / 2;
                y = 80;
                for (int j = 0; j < outputCount; j++)
                {
                    Point controlLocation = new Point(x, y + (inputKnobBmp.Height) / 2);
                    inputCol.AddControl(inputKnobs[i, j], controlLocation);
                    y += inputKnobBmp.Height + 120;
                }

                // After the loop y is 80 + 4 × row pitch; BottomKnobY sits 60 above that, and the
                // controls below are stacked downward from it.
                inputCol.BottomKnobY = y - 60;

                // Below the knobs come the 48V button, then trim and type side by side, then mute
                // and effects, then fader beside meter, then the physical and user name labels;
                // each step adds the previous row's height plus a gap.
                y = inputCol.BottomKnobY + trimOffBmp.Height / 2 + COLUMN_MARGIN / 2;
                Point location = new Point(x + v48OffBmp.Width / 2 + COLUMN_MARGIN / 4, y);
                inputCol.AddControl(input48vButtons[i], location);
                y += v48OffBmp.Height + 16;
                location = new Point(x - trimOffBmp.Width / 2 - COLUMN_MARGIN / 4, y);
                inputCol.AddControl(inputTrimButtons[i], location);
                location = new Point(x + inputTypeLineBmp.Width / 2 + COLUMN_MARGIN / 4, y);
                inputCol.AddControl(inputTypeButtons[i], location);
                y += trimOffBmp.Height + 16;
                location = new Point(x - muteOffBmp.Width - COLUMN_MARGIN / 2, y);
                inputCol.AddControl(inputMuteButtons[i], location);
                location = new Point(x + fxOffBmp.Width + COLUMN_MARGIN / 2, y);
                inputCol.AddControl(inputFxButtons[i], location);
                y += fxOffBmp.Height / 2 + inputFaderBmp.Height / 2 + COLUMN_MARGIN / 2;
                location = new Point(x - 56, y);
                inputCol.AddControl(inputFaders[i], location);
                location = new Point(x + 64, y);
                inputCol.AddControl(inputVuMeters[i], location);
                y += inputFaderBmp.Height / 2 + COLUMN_MARGIN / 2;
                location = new Point(x, y);
                inputCol.AddControl(inputPhyNames[i], location);
                y += labelBmp.Height + COLUMN_MARGIN / 4;
                location = new Point(x, y);
                inputCol.AddControl(inputUserNames[i], location);

                // Even columns are marked left and odd columns right; input 6 is marked left
                // although no right column follows.
                inputCol.StereoChannel = (i % 2 == 0) ? eStereoChannel.Left : eStereoChannel.Right;
                inputCol.Visible = true;
                AddCanvasPartition(inputCol);
            }

            OutputPartition outputCol = new OutputPartition();
            outputBgBrush = new SolidBrush(Color.FromArgb(160, 128, 80));
            outputCol.BgColor = outputBgBrush;
            // The output column is 392 units wider than its fader bitmap, with room for the labels
            // and buttons beside the faders.
            int outputColumnWidth = outputFaderBmp.Width + 312 + 80;
            outputCol.Location = new Point(inputCount * (columnWidth - COLUMN_MARGIN), 0);
            outputCol.Size = new Size(outputColumnWidth, columnHeight);
            y = 80;

            for (int i = 0; i < outputCount; i++)
            {
                // Output rows step by the same pitch as the knob rows, so each output sits level
                // with its row of matrix knobs.
                Point location = new Point(outputFaderBmp.Width / 2 + COLUMN_MARGIN, y + 4);
                outputCol.AddControl(outputFaders[i], location);
                location = new Point(outputFaderBmp.Width / 2 + COLUMN_MARGIN, y + outputFaderBmp.Height - 8);
                outputCol.AddControl(outputVuMeters[i], location);
                location = new Point(outputFaderBmp.Width + COLUMN_MARGIN + labelBmp.Width / 2 + 80, y - 4);
                outputCol.AddControl(outputPhyNames[i], location);
                if (i == 1)
                {
                    location = new Point(outputFaderBmp.Width + COLUMN_MARGIN + labelBmp.Width / 2 + 78, y + 30);
                    outputCol.AddControl(outputSlaveMessage, location);
                }
                location = new Point(306, y + 172);
                outputCol.AddControl(outputMuteButtons[i], location);
                location = new Point(466, y + 172);
                outputCol.AddControl(outputFxButtons[i], location);
                location = new Point(outputFaderBmp.Width + COLUMN_MARGIN + labelBmp.Width / 2 + 70, y + 168);
                outputCol.AddControl(outputUserNames[i], location);

                y += inputKnobBmp.Height + 120;
            }

            outputCol.BottomKnobY = y - 60;
            outputCol.LogoBmp = logoBmp;
            outputCol.vuCenterBmp = mainVuCenterBmp;

            // The three mode buttons go 280 below BottomKnobY at x 220, 440 and 660; the main
            // meters and status label follow further down at x 440.
            y = outputCol.BottomKnobY + 280;
            outputCol.AddControl(mainModeButtons[0], new Point(220, y));
            outputCol.AddControl(mainModeButtons[1], new Point(440, y));
            outputCol.AddControl(mainModeButtons[2], new Point(660, y));

            outputCol.AddControl(mainVuA, new Point(440, outputCol.BottomKnobY + 432));
            // Meter B sits lower than meter A by the height of meter A's bitmap plus the centre
            // bitmap, less 4.
            outputCol.AddControl(mainVuB, new Point(440, outputCol.BottomKnobY + 428 + mainVuABmp.Height + mainVuCenterBmp.Height));
            outputCol.AddControl(mainStatusMessages, new Point(440, outputCol.BottomKnobY + 750));

            outputCol.Visible = true;
            AddCanvasPartition(outputCol);

            BottomPartition.ControlHeight = COLUMN_MARGIN + 20;
            BottomPartition stereoColBottom = new BottomPartition();
            stereoColBottom.BgColor = stereoPartitionBgBrush;
            stereoColBottom.Location = new Point(0, size.Height - 1);
            // Spans all input columns plus the output column, two margins tall, and starts one
            // unit above the bottom of the columns.
            stereoColBottom.Size = new Size((columnWidth - COLUMN_MARGIN) * inputCount + outputColumnWidth, COLUMN_MARGIN + COLUMN_MARGIN);
            // With columnWidth w, pair 0's button goes at x = (w - 40) + 20, the middle of the
            // margin shared by columns 0 and 1, and pair 2's at 5 × (w - 40) + 20.
            stereoColBottom.ColumnCount = inputCount;
            stereoColBottom.ColumnWidth = columnWidth;
            // Each stereo button sits under the divider between its pair of input columns.
            for (int i = 0; i < inputStereoButtons.Length; i++)
                stereoColBottom.AddControl(inputStereoButtons[i], (2 * i + 1) * (columnWidth - COLUMN_MARGIN) + COLUMN_MARGIN / 2, BottomPartition.ControlHeight / 2);
            stereoColBottom.Visible = true;
            AddCanvasPartition(stereoColBottom);

            SidePartition.ControlWidth = COLUMN_MARGIN + 20;
            SidePartition stereoColSide = new SidePartition();
            stereoColSide.BgColor = stereoPartitionBgBrush;
            // Starts one margin before the output column's right edge, overlapping it as the
            // columns overlap each other.
            stereoColSide.Location = new Point(outputCol.Location.X + outputCol.Size.Width - COLUMN_MARGIN, 0);
            stereoColSide.Size = new Size(100, columnHeight + 60 + 20 - 1);
            stereoColSide.ColumnCount = outputCount;
            // Here the column width is the output row pitch: pair 0's button goes at y = 20 +
            // pitch, between outputs 0 and 1, and pair 1's at 20 + 3 × pitch, between outputs 2
            // and 3.
            stereoColSide.ColumnWidth = (inputKnobBmp.Height + 120);
            // Each stereo button sits beside the line between its pair of output rows.
            for (int i = 0; i < outputStereoButtons.Length; i++)
                stereoColSide.AddControl(outputStereoButtons[i], COLUMN_MARGIN / 2 + SidePartition.ControlWidth / 2, COLUMN_MARGIN / 2 + (2 * i + 1) * stereoColSide.ColumnWidth);
            stereoColSide.Visible = true;
            AddCanvasPartition(stereoColSide);
        }

        /// <summary>
        /// Runs before ControlValueChanged for type buttons. Inputs 0 and 1 are kept on the same
        /// source: switching either copies its value to the other. While the address from the
        /// dntmacaddr reply is all FF, either button is forced back to 0 and the copy is skipped.
        /// For the other inputs the trim in ampState is reset and igain is sent; microphone sets
        /// trim type 0 and trim 9 and shows 48V on inputs 2 and 3, while leaving microphone hides
        /// 48V.
        /// </summary>
        internal void InputTypeValueChanged(MixerControl sender)
        {
            if (sender.Index == 0)
            {
                if (NetworkInfo.DanteMacAddress == "FF:FF:FF:FF:FF:FF")
                {
                    inputTypeButtons[0].InternalValue = 0;
                    return;
                }

                if (inputTypeButtons[1].InternalValue != inputTypeButtons[0].InternalValue)
                    inputTypeButtons[1].InternalValue = inputTypeButtons[0].InternalValue;
            }
            else
            if (sender.Index == 1)
            {
                if (NetworkInfo.DanteMacAddress == "FF:FF:FF:FF:FF:FF")
                {
                    inputTypeButtons[1].InternalValue = 0;
                    return;
                }

                if (inputTypeButtons[0].InternalValue != inputTypeButtons[1].InternalValue)
                    inputTypeButtons[0].InternalValue = inputTypeButtons[1].InternalValue;
            }
            else
            {
                if (sender.InternalValue == 0)
                {
                    ampState.inputTrimTypes[sender.Index] = 0;
                    ampState.inputTrimValues[sender.Index] = 9;
                    if (sender.Index == 2 || sender.Index == 3)
                        input48vButtons[sender.Index].Visible = true;
                }
                else
                {
                    // Only a change away from microphone rewrites type and trim; an input already
                    // on a non-microphone type keeps its stored values.
                    if (ampState.inputTrimTypes[sender.Index] == 0)
                    {
                        ampState.inputTrimTypes[sender.Index] = sender.InternalValue;
                        ampState.inputTrimValues[sender.Index] = 0;
                    }
                    input48vButtons[sender.Index].Visible = false;
                }

                // Input index 2 switched to microphone, for example, sends channel "3", item
                // igain, value 9.
                ampInterface.SetCommand((sender.Index + 1).ToString("X"), "igain", ampState.inputTrimValues[sender.Index]);
            }
        }

        /// <summary>
        /// Shows the trim editor modally beside the button, loading ampState before and saving back
        /// after it closes. The button is set back to 0 afterwards, so it acts as a momentary
        /// button.
        /// </summary>
        internal void InputTrimButtonClicked(MixerControl sender, MouseEventArgs e)
        {
            inputTrimEditor.Location = LocateChildWindow(inputTrimEditor, inputTrimButtons[sender.Index], pbMain);
            inputTrimEditor.Text = sender.Name;
            inputTrimEditor.LoadControlValues(sender, ampState.inputTrimValues, ampState.inputTrimTypes);
            inputTrimEditor.ShowDialog();
            inputTrimEditor.SaveControlValues(sender, ampState.inputTrimValues, ampState.inputTrimTypes);
            pbMain.Invalidate();
            sender.InternalValue = 0;
        }

        /// <summary>
        /// Muting an input clears its solo. When the input's pair is linked, the value is copied to
        /// the partner: an even index takes index + 1 and an odd one index - 1, so 4 and 5 follow
        /// each other. Input 6 gives 6 / 2 = 3, past the three pair buttons, so it has no partner;
        /// copying is skipped while MixerControl.ForceValueChange is set.
        /// </summary>
        internal void InputMuteValueChanged(MixerControl sender)
        {
            int idx = sender.Index;
            if (sender.InternalValue == 1)
                inputSoloButtons[idx].InternalValue = 0;

            if (idx / 2 >= inputStereoButtons.Length)
                return;

            if (inputStereoButtons[idx / 2].InternalValue == 1 && !MixerControl.ForceValueChange)
                inputMuteButtons[idx + ((idx % 2 == 0) ? 1 : -1)].InternalValue = inputMuteButtons[idx].InternalValue;
        }

        /// <summary>
        /// Exclusive solo carried out through the mutes; when the input's pair is linked the
        /// partner counts as the same channel. Solo on: the partner's solo follows, every other
        /// solo goes off, both are unmuted and every other input is muted, so soloing input 2 with
        /// pair 1 linked mutes 0, 1, 4, 5 and 6. Solo off: the partner's solo clears and every
        /// input mute is cleared, including mutes set before the solo. Nothing happens while
        /// ForceValueChange is set.
        /// </summary>
        internal void InputSoloValueChanged(MixerControl sender)
        {
            int idx = sender.Index;

            if (MixerControl.ForceValueChange)
                return;

            int buddyIdx;

            if (idx / 2 < inputStereoButtons.Length && inputStereoButtons[idx / 2].InternalValue == 1)
                buddyIdx = idx + ((idx % 2 == 0) ? 1 : -1);
            else
                buddyIdx = idx;

            if (sender.InternalValue == 1)
            {
                inputSoloButtons[buddyIdx].InternalValue = inputSoloButtons[idx].InternalValue;

                foreach (PushButton solo in inputSoloButtons)
                {
                    if (solo.Index != idx && solo.Index != buddyIdx)
                        solo.InternalValue = 0;
                }

                inputMuteButtons[idx].InternalValue = 0;
                inputMuteButtons[buddyIdx].InternalValue = 0;
                foreach (PushButton mute in inputMuteButtons)
                {
                    if (mute.Index != idx && mute.Index != buddyIdx)
                        mute.InternalValue = 1;
                }
            }
            else
            {
                inputSoloButtons[buddyIdx].InternalValue = 0;

                foreach (PushButton mute in inputMuteButtons)
                    mute.InternalValue = 0;
            }
        }

        /// <summary>
        /// Same modal load, show and save cycle as the trim editor, on ampState.inputFxControls.
        /// </summary>
        internal void InputFxButtonClicked(MixerControl sender, MouseEventArgs e)
        {
            inputFxEditor.Location = LocateChildWindow(inputFxEditor, inputFxButtons[sender.Index], pbMain);
            inputFxEditor.Text = sender.Name;
            inputFxEditor.LoadControlValues(sender, ampState.inputFxControls);
            inputFxEditor.ShowDialog();
            inputFxEditor.SaveControlValues(sender, ampState.inputFxControls);
            sender.InternalValue = 0;
        }

        /// <summary>
        /// On OK the name is trimmed of surrounding spaces, stored on the label and sent with the
        /// input's hex channel; Cancel changes nothing.
        /// </summary>
        internal void InputNameClicked(MixerControl sender, MouseEventArgs e)
        {
            NameEntryForm f = new NameEntryForm(8);
            f.Location = LocateChildWindow(f, sender, pbMain);
            f.Text = "Change " + inputPhyNames[sender.Index].Name + "'s Name";
            f.textBox.Text = sender.Name;
            if (f.ShowDialog() != DialogResult.OK)
                return;

            sender.Name = f.textBox.Text.Trim();
            ampInterface.SetCommand((sender.Index + 1).ToString("X"), sender.ItemString, sender.Name);
        }

        /// <summary>
        /// Rebuilds the names of every control in the input's column, which the status bar shows on
        /// hover; knob names join the input name with each output's user name, e.g. "Mic 1 to Loop
        /// A".
        /// </summary>
        internal void InputNameChanged(MixerControl sender)
        {
            int idx = sender.Index;

            for (int i = 0; i < OUTPUT_COUNT; i++)
                inputKnobs[idx, i].Name = sender.Name + " to " + outputUserNames[i].Name;
            input48vButtons[idx].Name = sender.Name + " 48V";
            inputTypeButtons[idx].Name = sender.Name + " Type";
            inputTrimButtons[idx].Name = sender.Name + " Trim";
            inputMuteButtons[idx].Name = sender.Name + " Mute";
            inputSoloButtons[idx].Name = sender.Name + " Solo";
            inputFxButtons[idx].Name = sender.Name + " Effects";
            inputFaders[idx].Name = sender.Name + " Fader";
            inputVuMeters[idx].Name = sender.Name + " VU Meter";
        }

        /// <summary>
        /// Links or unlinks the pair's two faders according to the button's InternalValue; nothing
        /// is sent to the amp.
        /// </summary>
        internal void InputStereoButtonClicked(MixerControl sender, MouseEventArgs e)
        {
            if (sender is StereoButton)
            {
                var button = sender as StereoButton;
                button.LeftFader.StereoLink = button.InternalValue == 1;
                button.RightFader.StereoLink = button.InternalValue == 1;
            }
            return;
        }

        /// <summary>
        /// Copies the mute to the partner when that output pair is linked; with four outputs every
        /// output belongs to one of the two pairs.
        /// </summary>
        internal void OutputMuteValueChanged(MixerControl sender)
        {
            int idx = sender.Index;

            if (idx / 2 >= outputStereoButtons.Length)
                return;

            if (outputStereoButtons[idx / 2].InternalValue == 1)
                outputMuteButtons[idx + ((idx % 2 == 0) ? 1 : -1)].InternalValue = outputMuteButtons[idx].InternalValue;
        }

        /// <summary>
        /// Same exclusive solo as for inputs, carried out through the output mute buttons; turning
        /// solo off clears every output mute.
        /// </summary>
        internal void OutputSoloValueChanged(MixerControl sender)
        {
            int idx = sender.Index;
            int buddyIdx;

            if (idx / 2 < outputStereoButtons.Length && outputStereoButtons[idx / 2].InternalValue == 1)
                buddyIdx = idx + ((idx % 2 == 0) ? 1 : -1);
            else
                buddyIdx = idx;

            if (sender.InternalValue == 1)
            {
                outputSoloButtons[buddyIdx].InternalValue = outputSoloButtons[idx].InternalValue;

                foreach (PushButton solo in outputSoloButtons)
                {
                    if (solo.Index != idx && solo.Index != buddyIdx)
                        solo.InternalValue = 0;
                }

                outputMuteButtons[idx].InternalValue = 0;
                outputMuteButtons[buddyIdx].InternalValue = 0;
                foreach (PushButton mute in outputMuteButtons)
                {
                    if (mute.Index != idx && mute.Index != buddyIdx)
                        mute.InternalValue = 1;
                }
            }
            else
            {
                foreach (PushButton mute in outputMuteButtons)
                    mute.InternalValue = 0;
            }
        }

        /// <summary>
        /// Same modal load, show and save cycle as the input effects editor, on
        /// ampState.outputFxControls.
        /// </summary>
        internal void OutputFxButtonClicked(MixerControl sender, MouseEventArgs e)
        {
            outputFxEditor.Location = LocateChildWindow(outputFxEditor, outputFxButtons[sender.Index], pbMain);
            outputFxEditor.Text = sender.Name;
            outputFxEditor.LoadControlValues(sender, ampState.outputFxControls);
            outputFxEditor.ShowDialog();
            outputFxEditor.SaveControlValues(sender, ampState.outputFxControls);
            sender.InternalValue = 0;
        }

        /// <summary>
        /// Same name dialog as for inputs, sent with the output's hex channel.
        /// </summary>
        internal void OutputNameClicked(MixerControl sender, MouseEventArgs e)
        {
            NameEntryForm f = new NameEntryForm(8);
            f.Location = LocateChildWindow(f, sender, pbMain);
            f.Text = "Change " + outputPhyNames[sender.Index].Name + "'s Name";
            f.textBox.Text = sender.Name;
            if (f.ShowDialog() != DialogResult.OK)
                return;

            sender.Name = f.textBox.Text.Trim();
            ampInterface.SetCommand((sender.Index + 1).ToString("X"), sender.ItemString, sender.Name);
        }

        /// <summary>
        /// Rebuilds the names of the output's controls and of every knob that feeds it, e.g. "Dig L
        /// to Line A".
        /// </summary>
        internal void OutputNameChanged(MixerControl sender)
        {
            int idx = sender.Index;

            for (int i = 0; i < INPUT_COUNT; i++)
                inputKnobs[i, idx].Name = inputUserNames[i].Name + " to " + sender.Name;
            outputFaders[idx].Name = sender.Name + " Fader";
            outputVuMeters[idx].Name = sender.Name + " VU Meter";
            outputMuteButtons[idx].Name = sender.Name + " Mute";
            outputSoloButtons[idx].Name = sender.Name + " Solo";
            outputFxButtons[idx].Name = sender.Name + " Effects";
        }

        internal void OutputStereoButtonClicked(MixerControl sender, MouseEventArgs e)
        {
            if (sender is StereoButton)
            {
                var button = sender as StereoButton;
                button.TopFader.StereoLink = button.InternalValue == 1;
                button.BottomFader.StereoLink = button.InternalValue == 1;
            }
            return;
        }

        /// <summary>
        /// Same name dialog, but the name is sent without a channel.
        /// </summary>
        internal void MainNameClicked(MixerControl sender, MouseEventArgs e)
        {
            NameEntryForm f = new NameEntryForm(8);
            f.Location = LocateChildWindow(f, sender, pbMain);
            f.Text = "Change Main Name";
            f.textBox.Text = sender.Name;
            if (f.ShowDialog() != DialogResult.OK)
                return;

            sender.Name = f.textBox.Text.Trim();
            ampInterface.SetCommand("", sender.ItemString, sender.Name);
        }

        /// <summary>
        /// The single path from a control change to the amp. Global items are sent without a
        /// channel, and tonegen adds 1 to the value; everything else is sent with Index + 1 in hex
        /// as the channel, so Index 9 sends "A" and a matrix knob for output 3 sends "3".
        /// </summary>
        internal void ControlValueChanged(MixerControl sender)
        {
            if (suppressOutgoingCommMessages > 0)
                return;

            if (sender.ItemString == "itype")
            {
                ampInterface.SetCommand((sender.Index + 1).ToString("X"), "itype", sender.DeviceValue);
                return;
            }
            else
                if (sender.ItemString == "mvol")
            {
                ampInterface.SetCommand("", "mvol", sender.DeviceValue);
                return;
            }
            else
                if (sender.ItemString == "mmute")
            {
                ampInterface.SetCommand("", "mmute", sender.DeviceValue);
                return;
            }
            else
                if (sender.ItemString == "tonegen")
            {
                ampInterface.SetCommand("", "tonegen", sender.DeviceValue + 1);
                return;
            }
            else
                if (sender.ItemString == "tonefreq")
            {
                ampInterface.SetCommand("", "tonefreq", sender.DeviceValue);
                return;
            }

            ampInterface.SetCommand((sender.Index + 1).ToString("X"), sender.ItemString, sender.DeviceValue);
        }

        /// <summary>
        /// Index of the mode button being handled, or -1; while set, nested calls return at once,
        /// so this handler can change other mode buttons without re-entering itself.
        /// </summary>
        int mainModeChReentrant = -1;
        internal void MainModeChanged(MixerControl sender)
        {
            if (mainModeChReentrant >= 0)
                return;

            mainModeChReentrant = sender.Index;

            // A click that turns the selected mode off is undone, so one mode stays selected; the
            // command below is still sent.
            if (sender.InternalValue == 0)
                sender.InternalValue = 1;
            else
            {
                for (int i = 0; i < mainModeButtons.Length; i++)
                {
                    if (i != sender.Index)
                        mainModeButtons[i].InternalValue = 0;
                }

                // Phased array (Index 1) hides the second knob row and output 1's fader, solo and
                // effects buttons and shows the slave label; the other modes restore them.
                for (int i = 0; i < INPUT_COUNT; i++)
                    inputKnobs[i, 1].Visible = (sender.Index != 1);

                outputFaders[1].Visible = (sender.Index != 1);
                outputSoloButtons[1].Visible = (sender.Index != 1);
                outputFxButtons[1].Visible = (sender.Index != 1);
                outputSlaveMessage.Visible = (sender.Index == 1);
            }

            // The position goes out as one hex digit: dual loop "1", phased array "2", speaker
            // "3".
            ampInterface.SetCommand("", sender.ItemString, (sender.Index + 1).ToString("X"));

            // Output 0's physical label reads "Loop A" in the loop modes and "Speaker" in speaker
            // mode; its user name follows only while it still equals the other mode's default, so
            // a custom name survives a mode change.
            if (mainModeButtons[0].InternalValue == 1 || mainModeButtons[1].InternalValue == 1)
            {
                outputPhyNames[0].Name = defaultOutputNames[0];
                if (outputUserNames[0].Name == defaultOutputNamesAlt)
                    outputUserNames[0].Name = defaultOutputNames[0];
            }
            else
            {
                outputPhyNames[0].Name = defaultOutputNamesAlt;
                if (outputUserNames[0].Name == defaultOutputNames[0])
                    outputUserNames[0].Name = defaultOutputNamesAlt;
            }

            mainModeChReentrant = -1;
            pbMain.Invalidate();
        }

        /// <summary>
        /// Opens a text entry holding the control's current user value, placed beside the control
        /// on whichever canvas is showing; OK writes the text back to UserValue, Cancel changes
        /// nothing.
        /// </summary>
        internal void LaunchValueEntryForm(MixerControl sender, MouseEventArgs e)
        {
            ValueEntryForm f = new ValueEntryForm();
            f.tbxValue.Text = sender.UserValue;
            
            if (inputFxEditor.Visible)
                f.Location = LocateChildWindow(f, sender, inputFxEditor.pbMain);
            else
                if (outputFxEditor.Visible)
                f.Location = LocateChildWindow(f, sender, outputFxEditor.pbMain);
            else
                if (calibrationForm.Visible)
                f.Location = LocateChildWindow(f, sender, calibrationForm.pbMain);
            else
                f.Location = LocateChildWindow(f, sender, pbMain);

            if (f.ShowDialog() == DialogResult.OK)
                sender.UserValue = f.tbxValue.Text;
        }

        internal void ampStatusClicked(MixerControl sender, MouseEventArgs e)
        {
            AmpStatusForm amp = new AmpStatusForm(this);
            amp.ShowDialog();
        }

        /// <summary>
        /// Maps the 0–1000 control scale to dB text in three linear pieces: 500–1000 covers -12 to
        /// 0 dB, 375–499 about -24 to -12 dB, and 1–374 about -96 to -24 dB; 0 is "-INF". The
        /// product is truncated to whole half-dB units and then halved: 750 gives 0.048 × 750 - 48
        /// = -12, shown as "-6.0"; 1 gives -191.6, truncated to -191, shown as "-95.5".
        /// </summary>
        internal string IntDbFsToUserValue(int x)
        {
            if (x == 0)
                return "-INF";

            double num, offset;

            if (x >= 500)
            {
                num = 0.0480;
                offset = -48;
            }
            else
                if (x >= 375)
            {
                num = 0.192;
                offset = -120;
            }
            else
            {
                num = 0.3840;
                offset = -192;
            }

            return (((int)((num * x) + offset)) / 2.0).ToString("0.0");
        }

        /// <summary>
        /// Inverse of IntDbFsToUserValue. Text containing i or n, such as -INF, gives 0, unparsable
        /// text gives 0, and values below -96 are raised to -96, which maps to 0. The three pieces
        /// start from 1000, 625 and 500, and the result is truncated: -6 gives 749.9999998, so 749;
        /// -18 gives 437; -48 gives 250.
        /// </summary>
        internal int UserValueToIntDbFS(string input)
        {
            input = input.ToLower();
            if (input.Contains("i") || input.Contains("n"))
                return 0;

            try
            {
                double num, offset;

                double decCvt = Convert.ToDouble(input);

                if (decCvt < -96)
                    decCvt = -96;

                if (decCvt >= -12)
                {
                    num = 41.6666667;
                    offset = 1000;
                }
                else
                    if (decCvt >= -24)
                {
                    num = 10.4166667;
                    offset = 625;
                }
                else
                {
                    num = 5.20833333;
                    offset = 500;
                }

                return (int)((num * decCvt) + offset);	// get whole part
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Device units are tenths of a dB, taken from the displayed text: 750 → "-6.0" → -60, and
        /// 0 → "-INF" → -960.
        /// </summary>
        internal int IntDbFsDeviceValue(int input)
        {
            string rts = this.IntDbFsToUserValue(input);
            if (rts == "-INF")
                return -960;

            double val = Convert.ToDouble(rts);
            return (int)(val * 10);
        }

        /// <summary>
        /// Back from tenths of a dB to the control scale: -60 → "-6" → 749, and -960 → -96 → 0.
        /// </summary>
        internal int DeviceValueToDb(int dval)
        {
            double dbVal = (double)dval / 10;
            return UserValueToIntDbFS(dbVal.ToString());
        }

        /// <summary>
        /// Takes the code of a level character: codes from 'A' up have 55 subtracted, so 'A' to 'F'
        /// become 10 to 15, and lower codes have '0' subtracted. Level n becomes n × 125 / 2 + 1 in
        /// integer arithmetic: '0' → 1, '8' → 501, 'F' → 938.
        /// </summary>
        internal int DeviceValueToVu(int dval)
        {
            if (dval >= 'A')
                dval -= 'A' - 10;
            else
                dval -= '0';

            return (dval * 125) / 2 + 1;
        }

        /// <summary>
        /// Shows the 0–24 main meter scale as (x - 20) × 3: 0 → -60, 20 → 0, 24 → 12.
        /// </summary>
        internal string MainVuInternalToUserValue(int x)
        {
            return ((x - 20) * 3).ToString();

        }

        /// <summary>
        /// Inverse with integer division, limited to 0–24: "6" → 22, "-15" → 15, "-100" → -13 → 0;
        /// unparsable text gives 0.
        /// </summary>
        internal int UserValueToMainVuInternal(string input)
        {
            try
            {
                int retVal = Convert.ToInt32(input);
                retVal = (retVal / 3) + 20;
                retVal = retVal.Clamp(0, 24);
                return retVal;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Main meter characters count from 'A' (65): 'A' → 0, 'X' → 23.
        /// </summary>
        internal int DeviceValueToMainVuInternal(int dval)
        {
            return dval - 65;
        }

        /// <summary>
        /// Toggles the connection; the wait cursor and the fixed one-second sleep both run on the
        /// UI thread, so the window does not respond meanwhile.
        /// </summary>
        private void tsbtAmp_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            if (ampInterface.IsOpen)
                Amp_Disconnect();
            else
                Amp_Connect();
            Thread.Sleep(1000);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Gives the transport its connection parameter according to its runtime type, then polls
        /// IsOpen every 100 ms for up to MaximumConnectionDelay() / 100 polls, e.g. 30 polls for
        /// 3000. On success it requests versions, runs the chosen connect action, requests network
        /// details and starts status polling; on failure it only turns the button red.
        /// </summary>
        internal void Amp_Connect()
        {
            if (ampInterface.GetType() == typeof(Usb))
            {
                var usb = (Usb)ampInterface;
                usb.UsbParams = new UsbParameters(0x2979, 0x01);
            }
            else
             if (ampInterface.GetType() == typeof(Network))
            {
                var network = (Network)ampInterface;
                network.EndPoint = new IPEndPoint(IPAddress.Parse(appState.IPAddress), appState.NetworkPort);
            }
            else
            {
                var cp = (CommPort)ampInterface;
                cp.PortName = appState.CommPort;
            }

            Thread.Sleep(100);
   
            int retries = 0;
            while (!ampInterface.IsOpen && retries < (ampInterface.MaximumConnectionDelay() / 100))
            {
                retries++;
                Thread.Sleep(100);
            }

            if (ampInterface.IsOpen)
            {
                GetAmpVersions();
                if (appState.ConnectAction == AppState.eConnectAction.GetMixerState)
                    ampInterface.GetCommand("", "all");
                else if (appState.ConnectAction == AppState.eConnectAction.SetMixerState)
                {
                    ampState.Collect();
                    ampState.Load(this);
                }

                tsbtAmp.BackColor = LIGHT_GREEN;
                SetStatusLabel("stsTxMessage", string.Empty, Color.Gainsboro);

                ampInterface.GetCommand("", "netasgip");
                ampInterface.GetCommand("", "netasgsubm");
                ampInterface.GetCommand("", "netasggw");
                ampInterface.GetCommand("", "netmacaddr");

                ampInterface.GetCommand("", "dntasgip");
                ampInterface.GetCommand("", "dntasgsubm");
                ampInterface.GetCommand("", "dntasggw");
                ampInterface.GetCommand("", "dntmacaddr");
                ampInterface.GetCommand("", "dntname");
                ampInterface.GetCommand("", "dntdefaultname");

                // UpdateRate is read and written through meter 0 only, here and in
                // tsbtCalibrate_Click.
                inputVuMeters[0].UpdateRate = VuMeter.DEFAULT_UPDATE_RATE;
                outputVuMeters[0].UpdateRate = VuMeter.DEFAULT_UPDATE_RATE;

                // Status polling starts only after a successful connection; Amp_Disconnect and
                // FormClosing stop it.
                ampStatusTimer.Enabled = true;

                this.Text = MainForm.APP_TITLEBAR_TEXT;
            }
            else
                tsbtAmp.BackColor = LIGHT_RED;
        }

        /// <summary>
        /// Stops polling, clears the transport's connection parameter by its runtime type, resets
        /// version and network fields to "N/A" and empties the status label; meters drop to zero
        /// with their clip latches reset, and the button returns to its neutral colour.
        /// </summary>
        internal void Amp_Disconnect()
        {
            ampStatusTimer.Enabled = false;

            mainStatusMessages.Name = "";

            if (ampInterface.GetType() == typeof(Usb))
            {
                var usb = (Usb)ampInterface;
                usb.UsbParams = null;
            }
            else
             if (ampInterface.GetType() == typeof(Network))
            {
                var network = (Network)ampInterface;
                network.EndPoint = null;
            }
            else
            {
                var cp = (CommPort)ampInterface;
                cp.PortName = String.Empty;
            }

            AboutBoxDialog.BootloaderVersion = "N/A";
            AboutBoxDialog.MainCPUVersion = "N/A";
            AboutBoxDialog.DSP1Version = "N/A";
            AboutBoxDialog.DSP2Version = "N/A";

            foreach (InputVuMeter vu in inputVuMeters)
            {
                vu.InternalValue = 0;
                vu.ResetClipped();
            }

            foreach (OutputVuMeter vu in outputVuMeters)
            {
                vu.InternalValue = 0;
                vu.ResetClipped();
            }

            mainVuA.InternalValue = 0;
            mainVuB.InternalValue = 0;

            Thread.Sleep(100);

            NetworkInfo.AssignedIP = "N/A";
            NetworkInfo.AssignedSubnetMask = "N/A";
            NetworkInfo.AssignedGateway = "N/A";
            NetworkInfo.MacAddress = "N/A";

            NetworkInfo.DanteAssignedIP = "N/A";
            NetworkInfo.DanteAssignedSubnetMask = "N/A";
            NetworkInfo.DanteAssignedGateway = "N/A";
            NetworkInfo.DanteMacAddress = "N/A";

            NetworkInfo.DanteName = "";
            NetworkInfo.DanteDefaultName = "";

            tsbtAmp.BackColor = Color.Gainsboro;
        }

        private void tsbtSave_Click(object sender, EventArgs e)
        {
            ampState.Save();
        }

        /// <summary>
        /// Deserializes a configuration with BinaryFormatter, using AmpState.FileBinder as its
        /// Binder. On failure the message is shown and the current ampState, file name and title
        /// stay as they were; on success ampState is replaced, the file name goes into the title
        /// bar, and Load applies the state to the controls.
        /// </summary>
        private void tsbtOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dia = new OpenFileDialog();
            dia.FileName = "*.cfg";

            if (dia.ShowDialog() != DialogResult.OK)
                return;

            Stream openFileStream = null;
            try
            {
                openFileStream = System.IO.File.OpenRead(dia.FileName);
                var deserializer = new BinaryFormatter { Binder = new AmpState.FileBinder() };
                ampState = (AmpState)deserializer.Deserialize(openFileStream);
                AmpStateFilename = dia.FileName;
                this.Text = String.Format("{0} - {1}", MainForm.APP_TITLEBAR_TEXT, GetFileNameFromPath(AmpStateFilename));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "File Load Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                if (openFileStream != null)
                {
                    openFileStream.Close();
                    openFileStream.Dispose();
                }
                return;
            }
            openFileStream.Close();
            openFileStream.Dispose();

            ampState.Load(this);
            pbMain.Invalidate();
        }

        private void tsbtSettings_Click(object sender, EventArgs e)
        {
            appState.Settings();
            pbMain.Invalidate();
        }

        /// <summary>
        /// Pauses status polling, sets both meter update rates to 0 after saving them, and clears
        /// every meter; loop current is then polled every 250 ms while the modal calibration form
        /// is open. Afterwards the saved rates are restored and status polling restarts.
        /// </summary>
        private void tsbtCalibrate_Click(object sender, EventArgs e)
        {
            ampStatusTimer.Enabled = false;

            UInt16 iUpdateRate = inputVuMeters[0].UpdateRate;
            UInt16 oUpdateRate = outputVuMeters[0].UpdateRate;

            inputVuMeters[0].UpdateRate = 0;
            outputVuMeters[0].UpdateRate = 0;
            Thread.Sleep(100);

            mainVuA.InternalValue = 0;
            mainVuB.InternalValue = 0;
            foreach (InputVuMeter vu in inputVuMeters)
                vu.InternalValue = 0;
            foreach (OutputVuMeter vu in outputVuMeters)
                vu.InternalValue = 0;
            
            Thread.Sleep(100);

            calibrationForm.LoadControlValues(sender, null);
            loopCurrentTimer.Enabled = true;
            calibrationForm.ShowDialog();
            loopCurrentTimer.Enabled = false;
            calibrationForm.SaveControlValues(sender, null);

            inputVuMeters[0].UpdateRate = iUpdateRate;
            outputVuMeters[0].UpdateRate = oUpdateRate;

            ampStatusTimer.Enabled = true;

            pbMain.Invalidate();
        }

        private void tsbtLoopTest_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Run a loop test?",
                                "Loop Test",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Channels "12" address both loops; the progress and results come back through the
                // looptest requests in ampStatusTimer_Tick.
                ampInterface.SetCommand("12", "looptest", 1);
            }
        }

        internal void ZoomAllClickHandler(object sender, EventArgs e)
        {
            FitToCanvas();
        }

        internal void ViewSelectHandler(object sender, EventArgs e)
        {
            // Each view button's Tag holds its slot, "0" to "3"; the modifier keys held at the
            // click decide between storing and recalling.
            ViewSelect(Convert.ToInt32(((ToolStripButton)sender).Tag), Control.ModifierKeys);
        }

        private void tsZeroInputKnobs_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < INPUT_COUNT; i++)
            {
                for (int j = 0; j < OUTPUT_COUNT; j++)
                    inputKnobs[i, j].InternalValue = 0;    // -inf dB
            }
        }

        private void tsZeroInputFaders_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < INPUT_COUNT; i++)
                inputFaders[i].InternalValue = 0;  // -inf dB
        }

        private void tsZeroOutputFaders_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < OUTPUT_COUNT; i++)
                outputFaders[i].InternalValue = 0;  // -inf dB
        }

        private void tsZeroAll_Click(object sender, EventArgs e)
        {
            // Asks for confirmation, then zeroes matrix knobs, input faders and output faders in
            // turn.
            if (MessageBox.Show("Are you sure ?", "Clear All", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            tsZeroInputKnobs_Click(sender, e);
            tsZeroInputFaders_Click(sender, e);
            tsZeroOutputFaders_Click(sender, e);
        }

        private void tsbtNetworkInfo_Click(object sender, EventArgs e)
        {
            // Requests the addresses and names again, then waits one second so the receive task
            // can store the replies before the dialog reads them; later replies are not waited
            // for.
            ampInterface.GetCommand("", "netasgip");
            ampInterface.GetCommand("", "netasgsubm");
            ampInterface.GetCommand("", "netasggw");
            ampInterface.GetCommand("", "netmacaddr");

            ampInterface.GetCommand("", "dntasgip");
            ampInterface.GetCommand("", "dntasgsubm");
            ampInterface.GetCommand("", "dntasggw");
            ampInterface.GetCommand("", "dntmacaddr");
            ampInterface.GetCommand("", "dntname");
            ampInterface.GetCommand("", "dntdefaultname");

            Thread.Sleep(1000);
            NetworkInfo.ShowDialog();
        }

        private void tsbtInfo_Click(object sender, EventArgs e)
        {
            AboutBoxDialog.ShowDialog();
        }

        private void pbMain_MouseEnter(object sender, EventArgs e)
        {
            // Focus is taken so wheel events reach pbMain; the pointer position is recorded at the
            // same time.
            if (!pbMain.Focused)
                pbMain.Focus();

            lastClientMouseLocation = this.PointToClient(Control.MousePosition);
        }

        private void pbMain_MouseLeave(object sender, EventArgs e)
        {
            // Sends every partition a left-button release at the last known pointer position, so a
            // control being dragged is released when the pointer leaves the canvas.
            Point logical = ClientToLogical(lastClientMouseLocation);
            MouseEventArgs mEvArgs = new MouseEventArgs(MouseButtons.Left, 1, logical.X, logical.Y, 0);
            foreach (CanvasPartition partition in partitionList)
                partition.OnMouseUp(logical, mEvArgs);
        }

        /// <summary>
        /// Zooms with no modifier or with Ctrl alone; other modifiers do nothing. Each notch
        /// multiplies or divides pageScale by 0.875, or by 0.9375 with Ctrl for finer steps; the
        /// 0.1 and 2.0 limits are tested before the step, so one step from 1.9 reaches about 2.17.
        /// pageOffset is then recomputed so the logical point under the pointer stays under it.
        /// </summary>
        private void pbMain_MouseWheel(object sender, MouseEventArgs e)
        {
            Point logical = ClientToLogical(e.Location);

            if (Control.ModifierKeys == Keys.None || Control.ModifierKeys == Keys.Control)
            {
                if (e.Delta < 0)
                {
                    if (appState.currentView.pageScale > 0.1f)
                        appState.currentView.pageScale *= (Control.ModifierKeys == Keys.Control) ? 0.9375f : 0.875f;
                }
                else
                {
                    if (appState.currentView.pageScale < 2.0f)
                        appState.currentView.pageScale /= (Control.ModifierKeys == Keys.Control) ? 0.9375f : 0.875f;
                }
                // Plain steps landing within 0.92–1.08 snap to exactly 1.0: 0.82 zoomed in becomes
                // 0.937, then 1.0. Steps from 1.0 reach 0.875 or 1.143, outside the band, so
                // zooming still moves on.
                if (Control.ModifierKeys != Keys.Control && appState.currentView.pageScale >= 0.92f && appState.currentView.pageScale <= 1.08f)
                    appState.currentView.pageScale = 1.0f;

                appState.currentView.pageOffset = PageOffsetFromCL(e.Location, logical);
                pbMain.Invalidate();
            }
        }

        private void pbMain_MouseDown(object sender, MouseEventArgs e)
        {
            Point logical = ClientToLogical(e.Location);

            switch (mouseState)
            {
                case eMouseState.Idle:
                    // A right press goes only to the first partition under the pointer and never
                    // changes the mouse state.
                    if (e.Button == MouseButtons.Right)
                    {
                        foreach (CanvasPartition partition in partitionList)
                        {
                            if (partition.Contains(logical))
                            {
                                partition.OnMouseDown(logical, e);
                                break;
                            }
                        }
                    }
                    else
                    if (e.Button == MouseButtons.Left)
                    {
                        foreach (CanvasPartition partition in partitionList)
                        {
                            if (partition.Contains(logical))
                            {
                                partition.OnMouseDown(logical, e);
                                // A partition that picked a control to adjust exposes it as
                                // AdjustTarget; the press then becomes an adjustment.
                                if (partition.AdjustTarget != null)
                                    mouseState = eMouseState.Adjust;
                                break;
                            }
                        }

                        if (mouseState != eMouseState.Adjust)
                        {
                            this.Cursor = panCursor;
                            // The pointer is confined to the form's client area, in screen
                            // coordinates, until the pan ends.
                            Cursor.Clip = this.RectangleToScreen(this.ClientRectangle);
                            mouseState = eMouseState.Pan;
                        }
                    }
                    break;
            }
        }

        private void pbMain_MouseMove(object sender, MouseEventArgs e)
        {
            Point logical = ClientToLogical(e.Location);

            switch (mouseState)
            {
                // Hover: the status bar is cleared and then filled from any partition under the
                // pointer that reports a control, so it stays blank over empty canvas;
                // pbMain_MouseDoubleClick relies on that.
                case eMouseState.Idle:
                    stsControlName.Text = "";
                    stsControlValue.Text = "";
                    foreach (CanvasPartition partition in partitionList)
                    {
                        if (partition.Contains(logical))
                        {
                            partition.OnMouseMove(logical);
                            if (partition.MouseOverTarget != null)
                            {
                                stsControlName.Text = partition.MouseOverTarget.Name;
                                stsControlValue.Text = partition.MouseOverTarget.ToString();
                            }
                        }
                    }
                    break;

                case eMouseState.Pan:
                    // Moves the view by the client-space distance since the previous event.
                    appState.currentView.pageOffset.X += (e.Location.X - lastClientMouseLocation.X);
                    appState.currentView.pageOffset.Y += (e.Location.Y - lastClientMouseLocation.Y);
                    pbMain.Invalidate();
                    break;

                case eMouseState.Adjust:
                    stsControlValue.Text = "";
                    // Only the first partition holding an adjustment gets the move, even when the
                    // pointer has left it.
                    foreach (CanvasPartition partition in partitionList)
                    {
                        if (partition.AdjustTarget != null)
                        {
                            partition.OnMouseMove(logical);
                            stsControlValue.Text = partition.AdjustTarget.ToString();
                            break;
                        }
                    }
                    break;
            }

            // Kept for every state, so the next pan delta starts from here.
            lastClientMouseLocation = e.Location;
        }

        private void pbMain_MouseUp(object sender, MouseEventArgs e)
        {
            Point logical = ClientToLogical(e.Location);

            // Every partition gets the left release, not only the one under the pointer, so the
            // control being adjusted is released even outside its partition. A right release
            // during an adjustment is ignored, and Idle ignores releases.
            switch (mouseState)
            {
                case eMouseState.Pan:
                    {
                        this.Cursor = Cursors.Default;
                        Cursor.Clip = Rectangle.Empty;
                        pbMain.Invalidate();
                        mouseState = eMouseState.Idle;
                    }
                    break;

                case eMouseState.Adjust:
                    if (e.Button == MouseButtons.Left)
                    {
                        foreach (CanvasPartition partition in partitionList)
                        {
                            partition.OnMouseUp(logical, e);
                        }

                        mouseState = eMouseState.Idle;
                    }
                    break;
            }
        }

        private void pbMain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Where the double click comes with the second press, the release goes to the dialog
            // opened below; it ends the adjustment that press began here instead.
            pbMain_MouseUp(sender, e);
            Point logical = ClientToLogical(e.Location);

            // Over empty canvas the hover name is blank, so the double-click fits the whole
            // canvas; over a control, the first partition containing the point handles it.
            if (stsControlName.Text == "")
            {
                FitToCanvas();
                return;
            }

            foreach (CanvasPartition partition in partitionList)
            {
                if (partition.Contains(logical))
                {
                    partition.OnDoubleClick(logical, e);
                    break;
                }
            }
        }

        /// <summary>
        /// Inverse of the paint transform, logical = (client - offset) / scale, with 0.5 added
        /// before truncation: offset (100, 50), scale 0.5 and client (300, 150) give (400, 200).
        /// </summary>
        internal Point ClientToLogical(Point client)
        {
            return new Point((int)((client.X - appState.currentView.pageOffset.X) / appState.currentView.pageScale + 0.5f),
                                     (int)((client.Y - appState.currentView.pageOffset.Y) / appState.currentView.pageScale + 0.5f));
        }

        /// <summary>
        /// Converts both corners and adds 1 to each size, so the logical rectangle includes both
        /// edge pixels.
        /// </summary>
        internal Rectangle ClientToLogical(Rectangle client)
        {
            Point a = ClientToLogical(new Point(client.Left, client.Top));
            Point b = ClientToLogical(new Point(client.Right, client.Bottom));
            return new Rectangle(a.X, a.Y, b.X - a.X + 1, b.Y - a.Y + 1);
        }

        /// <summary>
        /// Forward mapping used for invalidation and dialog placement: logical (400, 200) with
        /// offset (100, 50) and scale 0.5 gives (300, 150).
        /// </summary>
        private Point LogicalToClient(Point logical)
        {
            return new Point((int)(logical.X * appState.currentView.pageScale + appState.currentView.pageOffset.X + 0.5),
                                     (int)(logical.Y * appState.currentView.pageScale + appState.currentView.pageOffset.Y + 0.5));
        }

        private Rectangle LogicalToClient(Rectangle logical)
        {
            Point a = LogicalToClient(new Point(logical.Left, logical.Top));
            Point b = LogicalToClient(new Point(logical.Right, logical.Bottom));
            return new Rectangle(a.X, a.Y, b.X - a.X + 1, b.Y - a.Y + 1);
        }

        /// <summary>
        /// Offset that puts the logical point under the client point at the current scale: client
        /// (400, 300), logical (800, 600) and scale 0.5 give (0, 0).
        /// </summary>
        private PointF PageOffsetFromCL(Point client, Point logical)
        {
           return new PointF(client.X - logical.X * appState.currentView.pageScale,
                                       client.Y - logical.Y * appState.currentView.pageScale);
        }

        /// <summary>
        /// Converts a client-space drag into logical units by converting both ends, so the current
        /// scale and offset are included.
        /// </summary>
        internal Size ClientDeltaToLogicalDelta( Point a, Point b)
        {
            a = ClientToLogical(a);
            b = ClientToLogical(b);
            return new Size(b.X - a.X, b.Y - a.Y);
        }

        /// <summary>
        /// Does nothing while disconnected; the replies fill the about box through
        /// ProcessRxMessage.
        /// </summary>
        internal void GetAmpVersions()
        {
            if (!ampInterface.IsOpen)
                return;

            ampInterface.GetCommand("", "verboot");
            ampInterface.GetCommand("", "vercpu");
            ampInterface.GetCommand("", "verdsp1");
            ampInterface.GetCommand("", "verdsp2");
        }

        /// <summary>
        /// Splits a digit string into a two-digit major and a three-digit minor, padding a missing
        /// major with '0': "01023" and "1023" both give 1 and 23, and "045" gives 0 and 45. Other
        /// lengths only log a message here.
        /// </summary>
        private void GetVersion(char[] Response, ref byte MajorRev, ref byte MinorRev)
        {
            char[] majorRevChars = new char[2];
            char[] minorRevChars = new char[3];

            if (Response.Length <= 3)
            {
                majorRevChars[0] = '0';
                majorRevChars[1] = '0';
                Array.Copy(Response, minorRevChars, Response.Length);
            }
            else
                if (Response.Length == 4)
            {
                majorRevChars[0] = '0';
                majorRevChars[1] = Response[0];
                Array.Copy(Response, 1, minorRevChars, 0, 3);
            }
            else
                if (Response.Length == 5)
            {
                Array.Copy(Response, majorRevChars, 2);
                Array.Copy(Response, 2, minorRevChars, 0, 3);
            }
            else
                Console.WriteLine("Serial interface incorrect response size to version command");

            MajorRev = Convert.ToByte(new string(majorRevChars));
            MinorRev = Convert.ToByte(new string(minorRevChars));
        }

        /// <summary>
        /// Places a dialog beside a control in screen coordinates, converting the control's logical
        /// boundary with the transform of whichever canvas is showing. Horizontally it prefers the
        /// right of the control, then the left, then centred on it; vertically above, then below,
        /// then y = 10.
        /// </summary>
        internal Point LocateChildWindow(Form child, MixerControl control, PictureBox pb)
        {
            Rectangle controlBoundary;

            if (inputFxEditor.Visible)
                controlBoundary = inputFxEditor.LogicalToClient(control.Boundary);
            else
                if (outputFxEditor.Visible)
                controlBoundary = outputFxEditor.LogicalToClient(control.Boundary);
            else
                if (calibrationForm.Visible)
                controlBoundary = calibrationForm.LogicalToClient(control.Boundary);
            else
                controlBoundary = LogicalToClient(control.Boundary);

            controlBoundary = pb.RectangleToScreen(controlBoundary);
            Rectangle screenBounds = Screen.GetBounds(pb);

            Point location = new Point();

            if (screenBounds.Right - controlBoundary.Right >= child.Width)
                location.X = controlBoundary.Right;
            else
                if (controlBoundary.Left >= child.Width)
                location.X = controlBoundary.Left - child.Width;
            else
                location.X = controlBoundary.Center().X - child.Width / 2;

            if (controlBoundary.Top >= child.Height)
                location.Y = controlBoundary.Top - child.Height;
            else
                if (screenBounds.Bottom - controlBoundary.Bottom >= child.Height)
                location.Y = controlBoundary.Bottom;
            else
                location.Y = 10;

            return location;
        }

        /// <summary>
        /// Ctrl alone stores the current view in the slot, asks for a name, puts it in that view
        /// button's tooltip and saves settings; the view is stored even if the name dialog is
        /// cancelled. Any other modifier state recalls a valid slot, replacing the current view and
        /// repainting only when its scale or offset differs; invalid slots are ignored.
        /// </summary>
        internal void ViewSelect(int newViewIdx, Keys keys)
        {
            if (keys == Keys.Control)
            {
                appState.viewStore[newViewIdx] = appState.currentView;

                NameEntryForm ne = new NameEntryForm(32);
                ne.Location = new Point(100, 100);
                ne.Text = "View Name";
                ne.textBox.Text = appState.viewStore[newViewIdx].name;

                if (ne.ShowDialog() == DialogResult.OK)
                {
                    appState.viewStore[newViewIdx].name = ne.textBox.Text;
                    switch (newViewIdx)
                    {
                        case 0: tsbV1.ToolTipText = ne.textBox.Text; break;
                        case 1: tsbV2.ToolTipText = ne.textBox.Text; break;
                        case 2: tsbV3.ToolTipText = ne.textBox.Text; break;
                        case 3: tsbV4.ToolTipText = ne.textBox.Text; break;
                    }
                    appState.Save();
                }
            }
            else
                if (appState.viewStore[newViewIdx].isValid)
            {
                if (appState.viewStore[newViewIdx].pageScale != appState.currentView.pageScale
                 || appState.viewStore[newViewIdx].pageOffset.X != appState.currentView.pageOffset.X
                 || appState.viewStore[newViewIdx].pageOffset.Y != appState.currentView.pageOffset.Y)
                {
                    appState.currentView = appState.viewStore[newViewIdx];
                    pbMain.Invalidate();
                }
            }
        }

        /// <summary>
        /// Partitions report repaints to RenderRequest as controls do, and each boundary widens the
        /// area FitToCanvas scales.
        /// </summary>
        internal void AddCanvasPartition(CanvasPartition partition)
        {
            partition.RenderRequestEvent += new CanvasPartition.dRenderRequest(RenderRequest);

            partitionList.Add(partition);
            boundary = Rectangle.Union(boundary, partition.Boundary);
        }

        /// <summary>
        /// Uses the smaller of the horizontal and vertical ratios so the whole boundary fits, and
        /// centres it along the other axis. A 1135 × 691 canvas and a 5000 × 2000 boundary give
        /// ratios 0.227 and 0.3455, so the scale is 0.227 with offset x 0 and offset y (691 - 454)
        /// / 2 = 118.5.
        /// </summary>
        internal void FitToCanvas()
        {
            if (boundary.IsEmpty)
                return;

            float h, v;
            h = pbMain.ClientRectangle.Width / (float)boundary.Width;
            v = pbMain.ClientRectangle.Height / (float)boundary.Height;

            if (h < v)
            {
                appState.currentView.pageOffset.X = 0;
                appState.currentView.pageOffset.Y = (pbMain.ClientRectangle.Height - boundary.Height * h) / 2.0f;
                appState.currentView.pageScale = h;
            }
            else
            {
                appState.currentView.pageOffset.Y = 0;
                appState.currentView.pageOffset.X = (pbMain.ClientRectangle.Width - boundary.Width * v) / 2.0f;
                appState.currentView.pageScale = v;
            }

            pbMain.Invalidate();
        }

        internal string GetFileNameFromPath(string Filename)
        {
            // Returns the last path component: a path ending \cfg\hall.cfg gives hall.cfg.
            FileInfo fileInfo = new FileInfo(Filename);
            return (fileInfo.Name);
        }
    }
}
