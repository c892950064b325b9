/*
 * Abstract base for mixer controls drawn on a shared canvas. Each control holds an integer value
 * clamped to a range, a list of images and a boundary centred on its location. Setting
 * InternalValue, whether directly, from text via UserValue or from the device via DeviceValue,
 * clamps the value, raises ValueChangeEvent, calls the subclass's PrepRenderingFactors and raises
 * the static RenderRequestEvent for the boundary. Replaceable delegates translate between the
 * internal integer and the user and device forms. SetRange must be called before layout is
 * prepared, and the first AddImage sets the control's size.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RWey.Utilities;

namespace MixerControls {
  /// <summary>
  /// Adjust, the default, leaves the value to the control's own dragging; Toggle steps it on each
  /// click.
  /// </summary>
  public enum ControlAdjustType {
    Adjust,
    Toggle,
    Vertical,
    Horizontal,
    Circular
  };

  /// <summary>
  /// The bits combine; eVE_Visible_Enabled has both set.
  /// </summary>
  [Flags]
  public enum eVisEnab : byte { eVE_Visible = 1, eVE_Enabled = 2, eVE_Visible_Enabled = eVE_Visible | eVE_Enabled }

  public abstract class MixerControl {
    internal string ItemString = "";
    internal ControlAdjustType AdjustType;
    internal int Index;

    #region Class Definitions

    public delegate void dRenderRequest(Rectangle invalidRect);
    /// <summary>
    /// One static event serves every control. The empty initial handler means raising it never
    /// finds it null.
    /// </summary>
    public static event dRenderRequest RenderRequestEvent = delegate { };

    public delegate void dButtonClick(MixerControl sender, MouseEventArgs e);
    public event dButtonClick ButtonClickEvent = delegate { };

    public delegate void dDoubleClick(MixerControl sender, MouseEventArgs e);
    public event dDoubleClick DoubleClickEvent = delegate { };

    public delegate void dNameChange(MixerControl sender);
    public event dNameChange NameChangeEvent = delegate { };

    public delegate void dValueChange(MixerControl sender);
    public event dValueChange ValueChangeEvent = delegate { };

    public delegate string dXlateToUserValue(int value);
    /// <summary>
    /// Each instance may swap these; the defaults are ToString, Convert.ToInt32 and identity.
    /// </summary>
    public dXlateToUserValue XlateToUserValue = DefaultXlateToUserValue;

    public delegate int dXlateFromUserValue(string value);
    public dXlateFromUserValue XlateFromUserValue = DefaultXlateFromUserValue;

    public delegate int dXlateToDeviceValue(int value);
    public dXlateToDeviceValue XlateToDeviceValue = DefaultXlateToDeviceValue;

    public delegate int dXlateFromDeviceValue(int value);
    public dXlateFromDeviceValue XlateFromDeviceValue = DefaultXlateFromDeviceValue;


    #endregion

    #region Static members

		protected List<Bitmap> imageList = new List<Bitmap>();

		/// <summary>
		/// When true, the setter proceeds even if the value is unchanged, and InputFader skips
		/// pushing values to its buddy.
		/// </summary>
		internal static bool ForceValueChange = false;
		protected static float ppi;

		protected Mutex valueMutex = new Mutex();

		protected static FenviVio.AmpInterface mixerAmpInterface = null;

    [Browsable(false)]
    internal static float PixelsPerInch {
      get { return ppi; }
      // Stored rounded: 95.6 becomes 96.
      set { ppi = (float)Math.Round(value); }
    }

    [Browsable(false)]
    internal static FenviVio.AmpInterface MixerAmpInterface {
      get { return MixerControl.mixerAmpInterface; }
      set { MixerControl.mixerAmpInterface = value; }
    }

    #endregion

    #region Member Variables and Properties
    private string name = "";

    [Browsable(false)]
    internal string Name {
			get { return this.name; }
			set { name = value; NameChangeEvent(this); PrepRenderingFactors();  RenderRequest();	}
    }
    protected bool adjusting = false;
    protected Point adjustStartLocation;
    protected int adjustStartValue;
    protected bool selected = false;
    protected int minValue, maxValue;
    /// <summary>
    /// The value starts at Int32.MinValue until SetRange clamps it up to the minimum.
    /// </summary>
    protected int internalValue = Int32.MinValue;
    protected bool rangeValid = false;

    [Browsable(false)]
    internal virtual int InternalValue {
      get { return internalValue; }
      set {
        // For a range of 0..100, 150 is stored as 100. An unchanged value returns without events
        // unless forced, and both exits release the mutex.
        valueMutex.WaitOne();
        if (value < minValue) value = minValue;
        if (value > maxValue) value = maxValue;

        if (value == internalValue && !ForceValueChange) {
          valueMutex.ReleaseMutex();
          return;
        }

        internalValue = value;
        // Listeners see the new value first, then layout is recomputed and the repaint is
        // requested.
        ValueChangeEvent(this);
        PrepRenderingFactors();
        RenderRequest();
        valueMutex.ReleaseMutex();
      }
    }

    [Browsable(false)]
    internal string UserValue {
      get { return XlateToUserValue(internalValue); }
      set {
				try {
					// Text that fails to translate, such as non-numeric input to the default
					// Convert.ToInt32, shows a warning and leaves the value unchanged.
					InternalValue = XlateFromUserValue(value);
				}
				catch (Exception ex) {
					MessageBox.Show(ex.Message, "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
      }
    }

    [Browsable(false)]
    internal int DeviceValue {
			get { return XlateToDeviceValue(internalValue); }
      set {
				// Device values are ignored while the user is dragging, so an incoming value
				// cannot move the control out from under the drag.
				if (!adjusting) {
					++FenviVio.MainForm.suppressOutgoingCommMessages;
					InternalValue = XlateFromDeviceValue(value);
					--FenviVio.MainForm.suppressOutgoingCommMessages;
				}
      }
    }

    Point location = Point.Empty;
    protected Rectangle boundary = Rectangle.Empty;
    byte visEnab = (byte)eVisEnab.eVE_Visible_Enabled;

    [Browsable(false)]
    internal Point Location {
      get { return location; }
      set { location = value; SetBoundaryRect(); }
    }

    [Browsable(false)]
    internal bool Adjusting {
      get { return adjusting; }
    }

    [Browsable(false)]
    internal Size Size { get { return boundary.Size; } }

    [Browsable(false)]
    internal Rectangle Boundary { get { return this.boundary; } }

    [Browsable(false)]
    internal bool Enabled {
      // This is true only when both bits are set, so a hidden control also reports as disabled.
      get { return visEnab == (byte)eVisEnab.eVE_Visible_Enabled; }
      set {
        if (value) visEnab |= (byte)eVisEnab.eVE_Enabled;
        else visEnab &= unchecked((byte)~eVisEnab.eVE_Enabled);
      }
    }

    [Browsable(false)]
    internal bool Visible {
      get { return (visEnab & (byte)eVisEnab.eVE_Visible) == (byte)eVisEnab.eVE_Visible; }
      set {
        if (value) visEnab |= (byte)eVisEnab.eVE_Visible;
        else visEnab &= unchecked((byte)~eVisEnab.eVE_Visible);
        // Unlike Enabled, changing visibility repaints.
        PrepRenderingFactors(); RenderRequest();
      }
    }

    [Browsable(false)]
    internal int MinInternalValue { get { return minValue; } }

    [Browsable(false)]
    internal int MaxInternalValue { get { return maxValue; } }
    #endregion

    #region Member methods

    internal void AddImage(Bitmap image) {
      if (image == null) return;

      imageList.Add(image);
      // Only the first image sizes the boundary; later images are drawn inside it.
      if (imageList.Count == 1) SetBoundaryRect();
    }

		internal void ChangeImage(int index, Bitmap image) {
			// An index past the end is ignored rather than appended.
			if (index >= imageList.Count)
				return;

			imageList[index] = image;

			PrepRenderingFactors();
			RenderRequest();
		}

    static string DefaultXlateToUserValue(int value) {
      return value.ToString();
    }

    static int DefaultXlateFromUserValue(string value) {
      return Convert.ToInt32(value);
    }

    static int DefaultXlateToDeviceValue(int value) {
      return value;
    }

    static int DefaultXlateFromDeviceValue(int value) {
      return value;
    }

    public abstract void Render(Graphics gdi, Rectangle clipRect);

    public virtual void ShowProperties() { }

    /// <summary>
    /// A left press starts a drag, recording the start point and value that OnMouseMove works from.
    /// A right press opens the properties.
    /// </summary>
    public virtual void OnMouseDown(Point p, MouseEventArgs e) {
      if (e.Button == MouseButtons.Left) {
        adjusting = true;
        this.adjustStartLocation = p;
        this.adjustStartValue = InternalValue;
        selected = true;
        RenderRequest();
      }
      else if (e.Button == MouseButtons.Right) {
        this.ShowProperties();
      }
    }

    public virtual void OnMouseUp(Point p, MouseEventArgs e) {
      if (!adjusting) return;

      adjusting = false;
      selected = false;

      // A click counts only if released inside a visible, enabled control. Toggle cycles through
      // the image indices: with three images, 0→1→2→0.
      if (Contains(p)) {
        if (AdjustType == ControlAdjustType.Toggle) {
          if (internalValue + 1 >= imageList.Count) InternalValue = 0;
          else InternalValue = internalValue + 1;
        }
        ButtonClickEvent(this, e);
      }
      RenderRequest();
    }

    public virtual void OnDoubleClick(Point p, MouseEventArgs e) {
      DoubleClickEvent(this, e);
    }

		public virtual void OnMouseMove(Point p) { }

    public void SetRange(int minValue, int maxValue) {
			// Equal bounds are rejected along with reversed ones.
			if (minValue >= maxValue)
				throw new Exception("MixerControl minValue must be less than the maxValue");

      this.minValue = minValue;
      this.maxValue = maxValue;
      // The field is clamped directly, so no change event fires here.
      if (internalValue < minValue) this.internalValue = minValue;
      else if (internalValue > maxValue) this.internalValue = maxValue;
      rangeValid = true;
      PrepRenderingFactors();
    }

    public virtual void PrepRenderingFactors() { }

    protected void RenderRequest() { RenderRequestEvent(boundary); }

    protected virtual void SetBoundaryRect() {
      if (imageList.Count == 0) return;
      // The old area is invalidated before moving, then the new one after, so both get repainted.
      if (!boundary.IsEmpty) RenderRequest();

      // Location is the centre: a 40×20 image at (100,50) gives the boundary (80,40,40,20).
      boundary.X = location.X - imageList[0].Width / 2;
      boundary.Y = location.Y - imageList[0].Height / 2;

      boundary.Width = imageList[0].Width;
      boundary.Height = imageList[0].Height;

      PrepRenderingFactors();
      RenderRequest();
    }

    public override string ToString() {
      return UserValue;
    }

    public virtual bool Contains(Point p) {
      return visEnab == (byte)eVisEnab.eVE_Visible_Enabled && boundary.Contains(p);
    }

    #endregion
  }
}
