/*
 * Level meters drawn as a row of bar segments. VuMeter turns a value into a lit bar count and a
 * peak level that a timer lowers one bar at a time. It keeps the colour thresholds as bar indices
 * set through dB strings, and runs a clip indicator that clears on a click or after a delay.
 * MainVuMeter draws the bars and sends its update rate to the amp. The static Parent, brushes and
 * persistence are shared by every meter, and redraws paint onto Parent.pbMain under
 * Parent.gdiMutex with the current view offset and scale.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Timers;
using FenviVio;

namespace MixerControls
{
	public class VuMeter : MixerControl
	{
		// internal runtime members
		public static Brush DarkRedBrush = null;
		public static Brush DarkYellowBrush = null;
		public static Brush DarkGreenBrush = null;
		public static MainForm Parent = null;
		public static Pen IncrLinesPen = null;
		/// <summary>
		/// Shared by all meters; Tick multiplies it by the peak bar index to get the next decay
		/// interval.
		/// </summary>
		public static int persistence = 6;

		public const ushort DEFAULT_UPDATE_RATE = 10;		// per second
		protected const int MAX_UPDATE_RATE = 30;			// per second
		protected const int CLIPPING_RESET_MS = 2000;		// 2 seconds auto reset clip LED
		protected System.Timers.Timer timer = new System.Timers.Timer();
		protected int meterTop = 0;
		protected int meterBottom = 0;
		protected int currentLevel = 0;
		protected int persistentLevel = 0;
		protected long clipTimeStart = 0;
		protected System.Timers.Timer clipTimer;
		protected System.Drawing.Graphics gdi;

		public enum eClipping
		{
			Off = 0,
			ManualReset,
			AutoReset
		};

		protected static Matrix gdiMatrix = new Matrix(1, 0, 0, 1, 0, 0);
		protected eClipping clippingBehavior = eClipping.ManualReset;
		protected int clipThreshold = 750;

		/// <summary>
		/// These are bar indices, not dB: Render colours bar i green below yellowThreshold, yellow
		/// below redThreshold, and red from there on.
		/// </summary>
		public int yellowThreshold = 12;
		public int redThreshold = 15;

		[Description("Sets persistence delay for all VU meters.  Arbitrary range of 1 to 10.")]
		public int Persistence
		{
			get
			{
				return persistence;
			}
			// Clamped to 1..10, so 0 becomes 1 and 12 becomes 10.
			set
			{
				if (value < 1) value = 1;
				if (value > 10) value = 10;
				persistence = value;
			}
		}

		[Description("Behavior of the clip LED.")]
		public eClipping ClippingBehavior
		{
			get
			{
				return clippingBehavior;
			}
			set
			{
				clippingBehavior = value;
				// Choosing AutoReset creates a new clip timer that polls every 100 ms; the Clipped
				// setter enables it.
				if (value == eClipping.AutoReset)
				{
					clipTimer = new System.Timers.Timer();
					clipTimer.Elapsed += new ElapsedEventHandler(ClipTimerTick);
					clipTimer.Interval = 100;
				}
			}
		}

		[Description("Threshold that triggers the clip LED ( dB ).")]
		public string ClipThreshold
		{
			get
			{
				return (XlateToUserValue(clipThreshold));
			}
			set
			{
				this.clipThreshold = XlateFromUserValue(value);
				if (this.clipThreshold > maxValue) this.clipThreshold = maxValue;
				if (this.clipThreshold < minValue) this.clipThreshold = minValue;
			}
		}

		[Category("Meter Range"),
		Description("Minimum dB.")]
		public string MinValue
		{
			get
			{
				return (XlateToUserValue(minValue));
			}
		}

		[Category("Meter Range"),
		Description("Maximum dB.")]
		public string MaxValue
		{
			get
			{
				return (XlateToUserValue(maxValue));
			}
		}

		[Category("Color Thresholds"),
		Description("Sets the yellow bar level for all input VU meters ( dB ).")]
		public string YellowThreshold
		{
			get
			{
				// Converts the bar index back to an internal value as index times range over bars;
				// with a 0..800 range and 16 bars, index 12 gives 600.
				return (XlateToUserValue(yellowThreshold * (maxValue - minValue) / NumOfBars));
			}
			set
			{
				int newLevel = XlateFromUserValue(value);
				if (newLevel > maxValue) newLevel = maxValue;
				if (newLevel < minValue) newLevel = minValue;
				// Converts the clamped value to a bar index, first adding one except on main
				// meters. In a 0..800 range, 600 gives 12 either way, while 599 gives 12 on other
				// meters and 11 on a main one. Yellow is then kept at least one bar below red.
				yellowThreshold = (newLevel + (this is MainVuMeter ? 0 : 1)) * NumOfBars / (maxValue - minValue);
				if (yellowThreshold >= redThreshold) { yellowThreshold = redThreshold - 1; }
			}
		}

		[Category("Color Thresholds"),
		Description("Sets the red bar level for all input VU meters ( dB ).")]
		public string RedThreshold
		{
			get
			{
				return (XlateToUserValue(redThreshold * (maxValue - minValue) / NumOfBars));
			}
			set
			{
				int newLevel = XlateFromUserValue(value);
				if (newLevel > maxValue) newLevel = maxValue;
				if (newLevel < minValue) newLevel = minValue;
				// Uses the same conversion as YellowThreshold; red stays at bar 2 or above, and
				// yellow is pushed down to stay below it.
				redThreshold = (newLevel + (this is MainVuMeter ? 0 : 1)) * NumOfBars / (maxValue - minValue);
				if (redThreshold < 2) redThreshold = 2;
				if (redThreshold <= yellowThreshold) yellowThreshold = redThreshold - 1;
			}
		}

		[Browsable(false)]
		internal override int InternalValue
		{
			get
			{
				return internalValue;
			}
			set
			{
				// Under valueMutex the value is clamped to the range, and an unchanged value
				// returns early unless MixerControl.ForceValueChange is set. Otherwise the levels
				// are recomputed and the meter is redrawn at once unless the window is minimized,
				// and the mutex is released on both paths.
				valueMutex.WaitOne();
				if (value < minValue) value = minValue;
				if (value > maxValue) value = maxValue;
				if (value == internalValue && !MixerControl.ForceValueChange)
				{
					valueMutex.ReleaseMutex();
					return;
				}
				internalValue = value;

				PrepRenderingFactors();

				if (Parent.WindowState != FormWindowState.Minimized)
				{
					Parent.gdiMutex.WaitOne();
					gdi = Parent.pbMain.CreateGraphics();
					gdiMatrix.Reset();
					gdiMatrix.Translate(Parent.appState.currentView.pageOffset.X, Parent.appState.currentView.pageOffset.Y);
					gdiMatrix.Scale(Parent.appState.currentView.pageScale, Parent.appState.currentView.pageScale);
					gdi.Transform = gdiMatrix;
					gdi.SmoothingMode = Parent.appState.GraphicsQuality;
					Render(gdi, boundary);
					gdi.Dispose();
					Parent.gdiMutex.ReleaseMutex();
				}
				valueMutex.ReleaseMutex();
			}
		}

		[Browsable(false)]
		internal bool Clipped
		{
			get
			{
				return clipped;
			}
			// In AutoReset mode each true restarts the 2 s window from now and makes sure the
			// polling timer runs; other modes only store the flag.
			set
			{
				clipped = value;
				if (clippingBehavior == eClipping.AutoReset)
				{
					if (value == true)
					{
						clipTimeStart = DateTime.Now.Ticks;
						if (clipTimer.Enabled == false)
							clipTimer.Enabled = true;
					}
				}
			}
		}

		protected bool clipped = false;
		public int NumOfBars = 16;

		public VuMeter()
		{
			// With Parent as the synchronizing object, Tick is raised on the form's thread.
			timer.SynchronizingObject = Parent;
			timer.Elapsed += new ElapsedEventHandler(Tick);
			timer.Enabled = false;
			timer.Interval = 62;	// 16 times per second	(= 1/16th second rounded down to millisec)
			timer.Start();
		}

		public void Close()
		{
			timer.Stop();
			if (clipTimer != null) clipTimer.Stop();
		}

		public override void ShowProperties()
		{
			// The dialog edits a shallow copy. Only the listed settings are copied back on OK, and
			// the shared persistence, which the copy's setter writes, is put back on Cancel.
			VuMeter meterCopy = (VuMeter)this.MemberwiseClone();
			int persistenceBefore = persistence;
			ControlPropertiesForm cpf = new ControlPropertiesForm();

			cpf.Location = Parent.LocateChildWindow(cpf, this, Parent.pbMain);
			cpf.Text = "VU Meter Settings";
			cpf.Size = new Size(300, 350);
			cpf.propertyGrid.SelectedObject = meterCopy;

			if (cpf.ShowDialog() == DialogResult.OK)
			{
				// The thresholds go back through the dB setters, so they are converted and kept in
				// yellow-below-red order again.
				YellowThreshold = meterCopy.YellowThreshold;
				RedThreshold = meterCopy.RedThreshold;
				persistence = meterCopy.Persistence;
				clipThreshold = meterCopy.clipThreshold;
			}
			else persistence = persistenceBefore;
			cpf.Dispose();
		}

		public override void OnMouseUp(Point p, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// A left-button release clears a manually reset clip LED, and the base then
				// handles the release.
				if (clippingBehavior == eClipping.ManualReset) clipped = false;
				base.OnMouseUp(p, e);
			}
		}

		public override void PrepRenderingFactors()
		{
			if (boundary.IsEmpty || rangeValid == false) return;

			// Lit bars are value times bars over range: 450 in a 0..800 range with 16 bars gives
			// 9.
			currentLevel = internalValue * NumOfBars / (maxValue - minValue);

			// level rising ?
			if (currentLevel > persistentLevel)
			{
				// On a rise the peak jumps to the new level and the decay timer stops, with its
				// interval set to six ms per bar (54 ms for 9).
				persistentLevel = currentLevel;
				timer.Interval = currentLevel * 6;
				timer.Enabled = false;
			}

			if (currentLevel < persistentLevel)
			{
				timer.Enabled = true;
			}
		}

		public override void Render(Graphics gdi, Rectangle clipRect)
		{
			
		}

		public override string ToString()
		{
			return "";
		}

		private void Tick(Object sender, ElapsedEventArgs e)
		{
			// Each tick lowers the peak one bar and sets the next interval to peak times
			// persistence plus 1 ms. From 9 with persistence 6, the peak becomes 8 and the next
			// tick waits 49 ms. The extra 1 keeps the interval above zero at peak 0, and while
			// minimized the peak does not fall.
			if (Parent.WindowState != FormWindowState.Minimized && persistentLevel > 0)
			{
				persistentLevel--;
				timer.Interval = persistentLevel * persistence + 1;
				Parent.gdiMutex.WaitOne();
				gdi = Parent.pbMain.CreateGraphics();
				gdiMatrix.Reset();
				gdiMatrix.Translate(Parent.appState.currentView.pageOffset.X, Parent.appState.currentView.pageOffset.Y);
				gdiMatrix.Scale(Parent.appState.currentView.pageScale, Parent.appState.currentView.pageScale);
				gdi.Transform = gdiMatrix;
				Render(gdi, boundary);
				gdi.Dispose();
				Parent.gdiMutex.ReleaseMutex();
			}
			if (persistentLevel == 0) timer.Enabled = false;
		}

		public void ResetClipped()
		{
			clipped = false;
		}

		private void ClipTimerTick(Object sender, ElapsedEventArgs e)
		{
			// Clears the LED once 2000 ms have passed since the last clip, then stops its timer
			// and asks for a redraw.
			if ((DateTime.Now.Ticks - clipTimeStart)/TimeSpan.TicksPerMillisecond >= CLIPPING_RESET_MS)
			{
				clipTimer.Enabled = false;
				clipped = false;
				RenderRequest();
			}
		}
	}

	public class MainVuMeter : VuMeter
	{
		private static ushort updateRate = DEFAULT_UPDATE_RATE;
		public int Yoffset = 0;

		[Description("Sets the update rate for main VU meters.  Valid range is 0 to 30 reports per second.")]
		public ushort UpdateRate
		{
			get 
			{ 
				return updateRate; 
			}
			set 
			{ 
				// The rate is capped at 30 and sent through the current amp interface, with no
				// channels, as soon as it is set.
				if (value > MAX_UPDATE_RATE) value = MAX_UPDATE_RATE;
				updateRate = value;
				Parent.ampInterface.SetCommand("", "mvuratpc", updateRate);		// when user updates propetry, immediately update amp
			}
		}

		public override void Render(Graphics gdi, Rectangle clipRect)
		{
			if (boundary.IntersectsWith(clipRect) == false || rangeValid == false) return;

			gdi.SmoothingMode = Parent.appState.GraphicsQuality;
			// Being clipped selects image 1, otherwise image 0. Smoothing is off while the bars
			// are filled and is restored afterwards.
			gdi.DrawImage(clipped ? imageList[1] : imageList[0], boundary);
			gdi.SmoothingMode = SmoothingMode.None;

			// Bars are 17 by 57 pixels, starting 63 right and 22 + Yoffset below the meter's
			// corner, and each steps 20 pixels right.
			Rectangle barBounds = new Rectangle(0, 0, 17, 57);
			barBounds.X = boundary.Left + 63;
			barBounds.Y = boundary.Top + 22 + Yoffset;

			Brush barBrush;

			// Bars below currentLevel are bright, bars from there up to persistentLevel are dark,
			// and the loop stops at the first bar that is neither. With yellow 12, red 15, level 9
			// and peak 13, bars 0–8 are green, 9–11 dark green and 12 dark yellow.
			for (int i = 0; i < NumOfBars; i++)
			{
				if (i < currentLevel)
				{
					if (i < yellowThreshold)
						barBrush = Brushes.LimeGreen;
					else if (i < redThreshold)
						barBrush = Brushes.Yellow;
					else
						barBrush = Brushes.Red;
				}
				else
				{
					if (i < persistentLevel)
					{
						if (i < yellowThreshold)
							barBrush = DarkGreenBrush;
						else if (i < redThreshold)
							barBrush = DarkYellowBrush;
						else
							barBrush = DarkRedBrush;
					}
					else break;
				}

				gdi.FillRectangle(barBrush, barBounds);
				barBounds.Offset(20, 0);
			}

			gdi.SmoothingMode = Parent.appState.GraphicsQuality;
		}
	}
}
