/*
 * Holds the mixer's savable state and the application's settings. AmpState mirrors every mixer
 * control. Collect reads the controls into its arrays; Save runs Collect and writes the object to
 * a file the user picks with BinaryFormatter. Load pushes the stored arrays back into the controls
 * and sends the trim and phantom settings to the amp. AppState keeps connection, graphics and view
 * settings in the current user's registry. At startup, Load builds the amp interface from those
 * settings. Settings edits a copy in a property grid and, on OK, saves it and rebuilds the
 * connection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using MixerControls;

namespace FenviVio
{
	#region RenroRel Amp State
	/// <summary>
	/// The whole object goes into a mixer file. The parent form is excluded, so a loaded state gets
	/// it again through Load.
	/// </summary>
	[Serializable()]
	internal class AmpState
	{
		/// <summary>
		/// Not written to the file. Load assigns it again before touching any control.
		/// </summary>
		[NonSerialized] MainForm parent;

		// Input Modules
		internal int[] inputTrimValues, inputTrimTypes, phantomPower;
		/// <summary>
		/// One knob value per input and output pair, indexed [input, output].
		/// </summary>
		private int[,] inputKnobs;
		private int[] input48vButtons, inputTypeButtons, inputMuteButtons;
		private int[] inputFaders;
		/// <summary>
		/// Clip thresholds are held as the VU meters' own string values, one per input.
		/// </summary>
		private string[] inputVuClipThresholds;
		private int inputVuYellowThreshold, inputVuRedThreshold;
		private int inputVuPersistence;
		/// <summary>
		/// Starts at the meter default, so a state that has never been collected still restores a
		/// valid rate.
		/// </summary>
		private ushort inputVuUpdateRate = VuMeter.DEFAULT_UPDATE_RATE;
		private string[] inputUserNames;
		private int[] inputStereoButtons;
		internal FxControlValues[] inputFxControls;

		// Output Modules
		private int[] outputFaders;
		private string[] outputVuClipThresholds;
		private int outputVuYellowThreshold, outputVuRedThreshold;
		private int outputVuPersistence;
		private ushort outputVuUpdateRate = VuMeter.DEFAULT_UPDATE_RATE;
		private int[] outputMuteButtons;
		private string[] outputUserNames;
		private int[] outputStereoButtons;
		internal FxControlValues[] outputFxControls;

		// Main Modules
		private int mainButtonState;

		// Text
		private string ampName = "DigiLoop";
		public string AmpName { get { return ampName; } set { ampName = value; } }

		/// <summary>
		/// Sizes every per-channel array from the form's input and output counts. The stereo button
		/// arrays have fixed lengths of 3 and 2, which must match the form's button arrays.
		/// </summary>
		internal AmpState(MainForm parent)
		{
			this.parent = parent;

			inputTrimValues = new int[MainForm.INPUT_COUNT];
			inputTrimTypes = new int[MainForm.INPUT_COUNT];
			phantomPower = new int[MainForm.INPUT_COUNT];
			inputKnobs = new int[MainForm.INPUT_COUNT, MainForm.OUTPUT_COUNT];
			input48vButtons = new int[MainForm.INPUT_COUNT];
			inputTypeButtons = new int[MainForm.INPUT_COUNT];
			inputMuteButtons = new int[MainForm.INPUT_COUNT];
			inputFaders = new int[MainForm.INPUT_COUNT];
			inputVuClipThresholds = new string[MainForm.INPUT_COUNT];
			inputUserNames = new string[MainForm.INPUT_COUNT];
			inputStereoButtons = new int[3];
			inputFxControls = new FxControlValues[MainForm.INPUT_COUNT];

			// Trim types are set by index up to 6, so the input count must be at least 7.
			inputTrimTypes[0] = 0;
			inputTrimTypes[1] = 0;
			inputTrimTypes[2] = 1;
			inputTrimTypes[3] = 1;
			inputTrimTypes[4] = 1;
			inputTrimTypes[5] = 1;
			inputTrimTypes[6] = 0;

			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
			{
				// Every trim value and phantom setting starts at 0. Inputs 4 and 5 then get 4, and
				// input 6 gets 25.
				inputTrimValues[i] = 0;
				phantomPower[i] = 0;
			}
			inputTrimValues[4] = 4;
			inputTrimValues[5] = 4;
			inputTrimValues[6] = 25;

			// Each channel gets its own FX value object with the defaults from FxControlValues.
			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
				inputFxControls[i] = new FxControlValues();


			outputFaders = new int[MainForm.OUTPUT_COUNT];
			outputMuteButtons = new int[MainForm.OUTPUT_COUNT];
			outputVuClipThresholds = new string[MainForm.OUTPUT_COUNT];
			outputUserNames = new string[MainForm.OUTPUT_COUNT];
			outputStereoButtons = new int[2];
			outputFxControls = new FxControlValues[MainForm.OUTPUT_COUNT];

			for (int i = 0; i < MainForm.OUTPUT_COUNT; i++)
				outputFxControls[i] = new FxControlValues();
		}

		/// <summary>
		/// Collect runs first so the file holds what the controls show now. The window title
		/// changes only after a successful write.
		/// </summary>
		internal void Save()
		{
			Collect();

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = parent.GetFileNameFromPath(parent.AmpStateFilename);
			DialogResult result = dlg.ShowDialog();
			if (result == DialogResult.OK)
			{
				// The stream is closed after the catch, so it is released whether or not Serialize
				// threw. It stays null if the open itself failed.
				Stream stream = null;

				try
				{
					stream = File.OpenWrite(dlg.FileName);
					BinaryFormatter bFormatter = new BinaryFormatter();
					bFormatter.Serialize(stream, this);

					// The chosen path becomes the suggested file name for the next Save.
					parent.AmpStateFilename = dlg.FileName;
					parent.Text = String.Format("{0} - {1}", MainForm.APP_TITLEBAR_TEXT, parent.GetFileNameFromPath(parent.AmpStateFilename));
				}
				catch (Exception fe)
				{
					MessageBox.Show(fe.Message, "File Save Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}

				if (stream != null)
				{
					stream.Flush();
					stream.Close();
					stream.Dispose();
				}
			}

		}

		/// <summary>
		/// Takes the values of the mixer's controls into this state.
		/// </summary>
		internal void Collect()
		{
			// Reads InternalValue from each control, so the state holds raw control values, not
			// display text.
			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
			{
				for (int j = 0; j < MainForm.OUTPUT_COUNT; j++)
					inputKnobs[i,j] = parent.inputKnobs[i,j].InternalValue;
			}
			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
			{
				input48vButtons[i] = parent.input48vButtons[i].InternalValue;
				inputTypeButtons[i] = parent.inputTypeButtons[i].InternalValue;
				inputMuteButtons[i] = parent.inputMuteButtons[i].InternalValue;
				inputFaders[i] = parent.inputFaders[i].InternalValue;
				inputVuClipThresholds[i] = parent.inputVuMeters[i].ClipThreshold;
				inputUserNames[i] = parent.inputUserNames[i].Name;
			}
			// Yellow threshold, red threshold and update rate are read from meter 0 only. Load
			// writes the thresholds to every input meter and the rate back to meter 0.
			inputVuYellowThreshold = parent.inputVuMeters[0].yellowThreshold;
			inputVuRedThreshold = parent.inputVuMeters[0].redThreshold;
			// Persistence is a static shared by all VU meters, so the input and output fields both
			// capture the same value.
			inputVuPersistence = VuMeter.persistence;
			inputVuUpdateRate = parent.inputVuMeters[0].UpdateRate;
			for (int i = 0; i < 3; i++)
				inputStereoButtons[i] = parent.inputStereoButtons[i].InternalValue;

			for (int i = 0; i < MainForm.OUTPUT_COUNT; i++)
			{
				outputFaders[i] = parent.outputFaders[i].InternalValue;
				outputVuClipThresholds[i] = parent.outputVuMeters[i].ClipThreshold;
			}
			outputVuYellowThreshold = parent.outputVuMeters[0].yellowThreshold;
			outputVuRedThreshold = parent.outputVuMeters[0].redThreshold;
			outputVuPersistence = VuMeter.persistence;
			outputVuUpdateRate = parent.outputVuMeters[0].UpdateRate;
			for (int i = 0; i < MainForm.OUTPUT_COUNT; i++)
			{
				outputMuteButtons[i] = parent.outputMuteButtons[i].InternalValue;
				outputUserNames[i] = parent.outputUserNames[i].Name;
			}
			for (int i = 0; i < 2; i++)
				outputStereoButtons[i] = parent.outputStereoButtons[i].InternalValue;

			// Encodes which main mode button is lit. It is 0 if the first is on, 1 if only the
			// second is on, and 2 otherwise. Load lights the button at that index.
			mainButtonState = parent.mainModeButtons[0].InternalValue == 1 ? 0 :parent.mainModeButtons[1].InternalValue == 1 ? 1 : 2;
		}

		/// <summary>
		/// Applies a loaded state to the form. Control updates are bracketed by ForceValueChange
		/// and a decrement of suppressOutgoingCommMessages, which are restored in reverse order at
		/// the end.
		/// </summary>
		internal void Load(MainForm parent)
		{
			this.parent = parent;

			// load faders and buttons
			MixerControl.ForceValueChange = true;
			MainForm.suppressOutgoingCommMessages--;

			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
			{
				for (int j = 0; j < MainForm.OUTPUT_COUNT; j++)
					parent.inputKnobs[i,j].InternalValue = inputKnobs[i,j];
			}

			// Trim types and values are copied aside before the controls are set and copied back
			// afterwards. Anything the control updates write into these arrays is undone, so the
			// file's values reach the trim editor and the amp commands below.
			int[] savedTrimTypes = new int[MainForm.INPUT_COUNT];
			int[] savedTrimValues = new int[MainForm.INPUT_COUNT];

			inputTrimTypes.CopyTo(savedTrimTypes, 0);
			inputTrimValues.CopyTo(savedTrimValues, 0);

			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
			{
				parent.input48vButtons[i].InternalValue = input48vButtons[i];
				parent.inputTypeButtons[i].InternalValue = inputTypeButtons[i];
				parent.inputMuteButtons[i].InternalValue = inputMuteButtons[i];
				parent.inputFaders[i].InternalValue = inputFaders[i];
				parent.inputVuMeters[i].ClipThreshold = inputVuClipThresholds[i];
				parent.inputVuMeters[i].yellowThreshold = inputVuYellowThreshold;
				parent.inputVuMeters[i].redThreshold = inputVuRedThreshold;
				parent.inputUserNames[i].Name = inputUserNames[i];
			}
			savedTrimTypes.CopyTo(inputTrimTypes, 0);
			savedTrimValues.CopyTo(inputTrimValues, 0);
			// Input persistence is applied here, then overwritten by the output value further
			// down. The output value is the one that stays.
			VuMeter.persistence = inputVuPersistence;
			for (int i = 0; i < 3; i++)
			{
				parent.inputStereoButtons[i].InternalValue = inputStereoButtons[i];
				// Calls the stereo click handler after each button's value is set, so the form
				// reacts as if the user had clicked it.
				parent.InputStereoButtonClicked(parent.inputStereoButtons[i], null);
			}

			for (int i = 0; i < MainForm.OUTPUT_COUNT; i++)
			{
				parent.outputFaders[i].InternalValue = outputFaders[i];
				parent.outputVuMeters[i].ClipThreshold = outputVuClipThresholds[i];
				parent.outputVuMeters[i].yellowThreshold = outputVuYellowThreshold;
				parent.outputVuMeters[i].redThreshold = outputVuRedThreshold;
			}
			VuMeter.persistence = outputVuPersistence;
			for (int i = 0; i < MainForm.OUTPUT_COUNT; i++)
			{
				parent.outputMuteButtons[i].InternalValue = outputMuteButtons[i];
				parent.outputUserNames[i].Name = outputUserNames[i];
			}
			for (int i = 0; i < 2; i++)
				parent.outputStereoButtons[i].InternalValue = outputStereoButtons[i];

			// Each FX button's editor takes its values from the per-channel arrays, input and
			// output separately.
			foreach (PushButton pb in parent.inputFxButtons)
				parent.inputFxEditor.LoadControlValues(pb, inputFxControls);

			foreach (PushButton pb in parent.outputFxButtons)
				parent.outputFxEditor.LoadControlValues(pb, outputFxControls);

			foreach (PushButton pb in parent.inputTrimButtons)
				parent.inputTrimEditor.LoadControlValues(pb, inputTrimValues, inputTrimTypes);

			// Sends type, gain and phantom settings for each input, using a 1-based channel id.
			// For itype and igain the id is in hex, so index 9 gives "A".
			for (int i = 0; i < MainForm.INPUT_COUNT; i++)
			{
				parent.ampInterface.SetCommand((i+1).ToString("X"), "itype", inputTrimTypes[i]);
				parent.ampInterface.SetCommand((i+1).ToString("X"), "igain", inputTrimValues[i]);
				parent.ampInterface.SetCommand((i+1).ToString(), "iphantom", phantomPower[i]);
			}

			// Lights the saved mode button. The other mode buttons are left as they are.
			parent.mainModeButtons[mainButtonState].InternalValue = 1;
			// Update rates go only to the first meter of each bank, matching where Collect read
			// them.
			parent.inputVuMeters[0].UpdateRate = inputVuUpdateRate;
			parent.outputVuMeters[0].UpdateRate = outputVuUpdateRate;

			MainForm.suppressOutgoingCommMessages++;
			MixerControl.ForceValueChange = false;
		}

		/// <summary>
		/// Per-channel EQ, AGC, compressor, filter and delay values. The initializers are what a
		/// new channel starts with, and objects built from this class carry them. Stored inside the
		/// AmpState file.
		/// </summary>
		[Serializable()] 
		internal class FxControlValues
		{
			internal int eqGainBase, eqGainMid1, eqGainTreble, eqGainMetalComp;
			internal int eqFreqBase = 120, eqFreqMid1 = 220, eqFreqTreble = 400, eqFreqMetalComp = 540;
			internal int eqQMid1 = 50, eqQMid2 = 50;

			internal int agcAmount;
			internal int agcHold = 100;
			internal int agcAttack = 1, agcRelease = 1;
			internal int agcPreset = 2;

			internal int compMakeup;
			internal int compThreshold = 1000;
			internal int compRatio = 100;
			internal int compAttack = 1, compRelease = 1;

			internal int outHpFilter;
			internal int outLpFilter;
			internal int delay;
			internal int inHpFilter;

		}

		/// <summary>
		/// A configuration file may build only the state's own types, so a file from elsewhere
		/// cannot make the formatter create any other object.
		/// </summary>
		internal sealed class FileBinder : SerializationBinder
		{
			/// <summary>
			/// Matches on the full type name alone, so the assembly name plays no part. Every name
			/// other than the two state types throws, which stops deserialization.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(AmpState).FullName) return typeof(AmpState);
				if (typeName == typeof(FxControlValues).FullName) return typeof(FxControlValues);
				throw new SerializationException("Not a mixer configuration: " + typeName);
			}
		}


	}
	#endregion

	#region RenroRel App State
	/// <summary>
	/// Application settings. Only the view specs are binary-serialized, to a registry value. The
	/// other fields go to the registry one value at a time.
	/// </summary>
	[Serializable()] 
	internal class AppState
	{
		[NonSerialized] MainForm parent;

		/// <summary>
		/// One saved view: zoom scale, page offset, display name, and whether the slot holds a
		/// view.
		/// </summary>
		[Serializable()]
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct ViewSpec
		{
			public bool isValid;
			public float pageScale;
			public PointF pageOffset;
			public string name;
		}
		/// <summary>
		/// Four slots, one per view toolbar button. Their names become the buttons' tooltips.
		/// </summary>
		internal ViewSpec[] viewStore = new ViewSpec[4];
		internal ViewSpec currentView;

		/// <summary>
		/// Filled from the system's serial port names in the constructor. It is shared by all
		/// instances and is not persisted.
		/// </summary>
		[NonSerialized] internal static string[] availablePorts;
		[NonSerialized] public Color InputGraticuleColor = Color.FromArgb(64, 64, 64);

		private const int KnobGraticuleTicks = 5;
		[NonSerialized] public const bool ShowGraticule = true;

		public enum eConnectAction { None, SetMixerState, GetMixerState };
		/// <summary>
		/// Gives the property grid a drop-down of the known serial ports. Because the values are
		/// exclusive, the user can only pick from the list, not type a name.
		/// </summary>
		internal class PortListConverter : StringConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(availablePorts);
			}
		}

		private bool vuDemo;
		[Category("Graphics"),
		Description("Links the fader to the VU meter for demo purposes.")]
		public bool VuDemo
		{
			get{ return vuDemo; }
			set{ vuDemo = value; }
		}

		private System.Drawing.Drawing2D.SmoothingMode graphicsQuality = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		[Category("Graphics"),
		Description("Sets the picture quality.  ( Higher quality = lower speed )")]
		public System.Drawing.Drawing2D.SmoothingMode GraphicsQuality
		{
			get{ return graphicsQuality; }
			set
			{ 
				// Invalid is ignored, so the stored quality is always a usable smoothing mode.
				if (value != System.Drawing.Drawing2D.SmoothingMode.Invalid)
				{
					graphicsQuality = value;
				}
			}
		}

		private MainForm.eAmpInterfaces ampConnection = MainForm.eAmpInterfaces.USB;
		[Category("Connection"),
		Description("Selects the type of connection to the Amp.")]
		public MainForm.eAmpInterfaces AmpConnection
		{
			get{ return ampConnection; }
			set { ampConnection = value; }
		}

		private string commPort = "";
		[Category("Connection"),
		Description("Specifies the comm port to use for connection."),
		TypeConverter(typeof(PortListConverter))]
		public string CommPort
		{
			// With no port chosen, sorts the ports and takes the first one, storing it so later
			// reads return the same port. For example, COM3 and COM1 give COM1. With no ports at
			// all, it returns placeholder text without storing it.
			get
			{
				if (commPort != "")
					return commPort;

				if (availablePorts.Length > 0)
				{
					Array.Sort(availablePorts);
					commPort = availablePorts[0];
					return availablePorts[0];
				}

				return "None Available";
			}
			set { commPort = value; }
		}

		private eConnectAction connectAction = eConnectAction.GetMixerState;
		[Category("Connection"),
		Description("Specifies what to do when connection is established.")]
		public eConnectAction ConnectAction
		{
			get{ return connectAction; }
			set { connectAction = value; }
		}

		private string ipAddress = "192.168.1.110";
		[Category("Connection"),
		Description("Specifies the network address to use for connection.")]
		public string IPAddress
		{
			get { return ipAddress; }
			set { ipAddress = value; }
		}

		private int networkPort = 23;
		[Category("Connection"),
		Description("Specifies the network port to use for connection.")]
		public int NetworkPort
		{
			get { return networkPort; }
			set { networkPort = value; }
		}
		
		/// <summary>
		/// Sets a default current view at half scale and the origin. It also names the four view
		/// slots and their tooltips, which Load may replace with registry values.
		/// </summary>
		internal AppState(MainForm parent)
		{
			this.parent = parent;

			currentView.isValid = true;
			currentView.pageScale = 0.5f;
			currentView.pageOffset = new PointF(0f, 0f);
			availablePorts = System.IO.Ports.SerialPort.GetPortNames();

			parent.tsbV1.ToolTipText = "View 1";
			parent.tsbV2.ToolTipText = "View 2";
			parent.tsbV3.ToolTipText = "View 3";
			parent.tsbV4.ToolTipText = "View 4";
			viewStore[0].name = "View 1";
			viewStore[1].name = "View 2";
			viewStore[2].name = "View 3";
			viewStore[3].name = "View 4";
		}

		/// <summary>
		/// Edits a shallow copy in the property grid, so Cancel leaves this object untouched. On
		/// OK, only the seven listed fields are copied back.
		/// </summary>
		internal void Settings()
		{
			AppState tmp = (AppState)MemberwiseClone();

			ControlPropertiesForm propertiesForm = new ControlPropertiesForm();
			propertiesForm.Text = "Application Settings";
			propertiesForm.Size = new Size(350, 450);
			propertiesForm.propertyGrid.SelectedObject = tmp;

			if (propertiesForm.ShowDialog() == DialogResult.OK)
			{
				parent.Cursor = Cursors.WaitCursor;
				this.connectAction = tmp.connectAction;
				this.commPort = tmp.commPort;
				this.graphicsQuality = tmp.graphicsQuality;
				this.vuDemo = tmp.vuDemo;
				this.ipAddress = tmp.ipAddress;
				this.networkPort = tmp.networkPort;
				this.ampConnection = tmp.ampConnection;

				// Persists the accepted settings to the registry before reconnecting.
				Save();

				RotoryKnob.ShowGraticule = AppState.ShowGraticule;
				RotoryKnob.SetGraticuleTicks(AppState.KnobGraticuleTicks);

				// Stops VU updates and amp status polling, then pauses briefly before any
				// interface is disposed.
				parent.inputVuMeters[0].UpdateRate = 0; // disable VU demo if on
				parent.outputVuMeters[0].UpdateRate = 0;
				parent.ampStatusTimer.Enabled = false;
				System.Threading.Thread.Sleep(100);
				// Replaces the interface only when its type differs from the chosen connection.
				// The new one is also handed to MixerControl, so controls send through it. If the
				// type already matches, no branch runs and the existing interface is reused.
				if (parent.ampInterface.GetType() == typeof(Usb) && ampConnection != MainForm.eAmpInterfaces.USB)
				{
					parent.ampInterface.Dispose();
					if (ampConnection == MainForm.eAmpInterfaces.Serial)
						parent.ampInterface = new CommPort(parent, new AmpInterface.dRxMessage(parent.RxMessageParser), 115200);
					else
						parent.ampInterface = new Network(parent, new AmpInterface.dRxMessage(parent.RxMessageParser));
					MixerControl.MixerAmpInterface = parent.ampInterface;
				}
				else if (parent.ampInterface.GetType() == typeof(Network) && ampConnection != MainForm.eAmpInterfaces.Network)
				{
					parent.ampInterface.Dispose();
					if (ampConnection == MainForm.eAmpInterfaces.Serial)
						parent.ampInterface = new CommPort(parent, new AmpInterface.dRxMessage(parent.RxMessageParser), 115200);
					else
						parent.ampInterface = new Usb(parent, new AmpInterface.dRxMessage(parent.RxMessageParser));
					MixerControl.MixerAmpInterface = parent.ampInterface;
				}
				else if (parent.ampInterface.GetType() == typeof(CommPort) && ampConnection != MainForm.eAmpInterfaces.Serial)
				{
					parent.ampInterface.Dispose();
					if (ampConnection == MainForm.eAmpInterfaces.Network)
						parent.ampInterface = new Network(parent, new AmpInterface.dRxMessage(parent.RxMessageParser));
					else
						parent.ampInterface = new Usb(parent, new AmpInterface.dRxMessage(parent.RxMessageParser));
					MixerControl.MixerAmpInterface = parent.ampInterface;
				}
				System.Threading.Thread.Sleep(100);
				// Connects with whichever interface is now current, whether it was kept or
				// replaced.
				parent.Amp_Connect();

				parent.Cursor = Cursors.Default;
				// Restarts the VU demo timer only when the demo option is on.
				if (vuDemo)
		 			parent.vuDemoTimer.Start();
				parent.pbMain.Invalidate();
			}
		}

		/// <summary>
		/// Each scalar setting is written as its own named registry value, and enums are stored as
		/// DWords. The view array is serialized to bytes and stored as one binary value.
		/// </summary>
		internal void Save()
		{
			SetRegistryValue("GraphicsQuality", this.graphicsQuality, Microsoft.Win32.RegistryValueKind.DWord);
			SetRegistryValue("AmpConnection", this.ampConnection, Microsoft.Win32.RegistryValueKind.DWord);
			SetRegistryValue("SerialCommPort", this.commPort, Microsoft.Win32.RegistryValueKind.String);
			SetRegistryValue("ConnectAction", this.connectAction, Microsoft.Win32.RegistryValueKind.DWord);
			SetRegistryValue("IP_Address", this.ipAddress, Microsoft.Win32.RegistryValueKind.String);
			SetRegistryValue("NetworkPort", this.networkPort, Microsoft.Win32.RegistryValueKind.DWord);

			MemoryStream stream = new MemoryStream();
			BinaryFormatter bFormatter = new BinaryFormatter();
			bFormatter.Serialize(stream, viewStore);

			byte[] data = stream.ToArray();
			SetRegistryValue("View", data, Microsoft.Win32.RegistryValueKind.Binary);
		}

		/// <summary>
		/// Each read passes the current field as the default. A missing setting therefore keeps its
		/// constructor value and is written back through GetRegistryValue.
		/// </summary>
		internal void Load(MainForm parent)
		{
			this.parent = parent;

			graphicsQuality = (System.Drawing.Drawing2D.SmoothingMode)GetRegistryValue("GraphicsQuality", graphicsQuality, Microsoft.Win32.RegistryValueKind.DWord);
			ampConnection = (MainForm.eAmpInterfaces)GetRegistryValue("AmpConnection", ampConnection, Microsoft.Win32.RegistryValueKind.DWord);
			commPort = (string)GetRegistryValue("SerialCommPort", commPort, Microsoft.Win32.RegistryValueKind.String);
			connectAction = (eConnectAction)GetRegistryValue("ConnectAction", connectAction, Microsoft.Win32.RegistryValueKind.DWord);
			ipAddress = (string)GetRegistryValue("IP_Address", ipAddress, Microsoft.Win32.RegistryValueKind.String);
			networkPort = (int)GetRegistryValue("NetworkPort", networkPort, Microsoft.Win32.RegistryValueKind.DWord);

			// The current views are serialized first, so on a first run the default bytes are
			// written and then read straight back.
			MemoryStream stream = new MemoryStream();
			BinaryFormatter bFormatter = new BinaryFormatter();
			bFormatter.Serialize(stream, viewStore);
			byte[] defaultData = stream.ToArray();
			byte[] data = (byte[])GetRegistryValue("View", defaultData, Microsoft.Win32.RegistryValueKind.Binary);
			stream = new MemoryStream(data);
			bFormatter = new BinaryFormatter();
			viewStore = (ViewSpec[])bFormatter.Deserialize(stream);


			//connection
			if (ampConnection == MainForm.eAmpInterfaces.USB)
				parent.ampInterface = new Usb(parent, new AmpInterface.dRxMessage(parent.RxMessageParser));
			else if (ampConnection == MainForm.eAmpInterfaces.Network)
				parent.ampInterface = new Network(parent, new AmpInterface.dRxMessage(parent.RxMessageParser));
			else
				parent.ampInterface = new CommPort(parent, new AmpInterface.dRxMessage(parent.RxMessageParser), 115200);

			// Tooltips are refreshed from the loaded view names.
			parent.tsbV1.ToolTipText = viewStore[0].name;
			parent.tsbV2.ToolTipText = viewStore[1].name;
			parent.tsbV3.ToolTipText = viewStore[2].name;
			parent.tsbV4.ToolTipText = viewStore[3].name;

		}

		// Registry
		internal string VersionIndependantRegKey
		{ // - eliminate version specific registry keys, so it will not 
			// need to be in 2 places!
			get{ return @"HKEY_CURRENT_USER\Software\LordeTec\DigiLoop"; }
		}

		/// <summary>
		/// Registry.GetValue returns null when the key itself is absent. That case writes the
		/// default, which creates the key, and returns it. A missing value under an existing key
		/// just yields the default without writing. A registry error shows a warning and also falls
		/// back to the default.
		/// </summary>
		internal object GetRegistryValue(string name, object defaultValue, Microsoft.Win32.RegistryValueKind kind)
		{
			try
			{
				object regValue = Microsoft.Win32.Registry.GetValue(VersionIndependantRegKey, name, defaultValue);
				if (regValue == null) // reg value DNE yet, so set to default
				{
					SetRegistryValue(name, defaultValue, kind);
					return defaultValue;
				}
				return regValue;
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.Message, "Registry Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return defaultValue;
			}
		}

		/// <summary>
		/// Failures are reported in a warning box rather than thrown, so callers carry on with
		/// their in-memory values.
		/// </summary>
		internal void SetRegistryValue(string name, object value, Microsoft.Win32.RegistryValueKind kind)
		{
			try
			{
				Microsoft.Win32.Registry.SetValue(VersionIndependantRegKey, name, value, kind);
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.Message, "Registry Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
	#endregion
}
