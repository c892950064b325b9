using System.Drawing;
using System.Drawing.Imaging;

using RWey.Utilities.Extensions;

namespace MixerControls {
	/// <summary>
	/// A horizontal output fader.
	/// </summary>
	public class OutputFader : MixerControl {
		/// <summary>
		/// Static artwork for the control button in its "off" position.
		/// </summary>
		public static Bitmap ButtonOffImage = null;
		/// <summary>
		/// Static artwork for the control button in its "on" position.
		/// </summary>
		public static Bitmap ButtonOnImage = null;
		/// <summary>
		/// Static font used to draw the value as it's being adjusted.
		/// </summary>
		public static Font ReadoutFont = null;

		/// <summary>
		/// Static string formatting object.
		/// </summary>
		private static StringFormat strFormat = new StringFormat();
		/// <summary>
		/// Static image formatting object.
		/// </summary>
		private static ImageAttributes attr = new ImageAttributes();

		/// <summary>
		/// The component that is responding to stereoLink requests from this object.
		/// </summary>
		public MixerControl StereoBuddy = null;

		/// <summary>
		/// The rendering bounding box for the fader button.
		/// </summary>
		private Rectangle buttonPosition = Rectangle.Empty;

		/// <summary>
		/// Right edge of button travel.
		/// </summary>
		private int slotRight;
		/// <summary>
		/// Left edge of button travel.
		/// </summary>
		private int slotLeft;

		/// <summary>
		/// Derived factor to scale mouse/joystick movement to this control's value scale.
		/// </summary>
		private double adjScaleFactor = 1.0;

		private bool stereoLink = false;
		/// <summary>
		/// Controls whether or not we are being controlled by our StereoBuddy.
		/// </summary>
		public bool StereoLink {
			get { return stereoLink; }
			set {
				stereoLink = value;
				// Bring both stereo faders to the lower of their two values.
				if (stereoLink && StereoBuddy != null) {
					int lowVal = (InternalValue < StereoBuddy.InternalValue) ?
						InternalValue :
						StereoBuddy.InternalValue;
					InternalValue = lowVal;
					// With ForceValueChange set, only this fader takes the lower value and the
					// buddy is left alone.
					if (!ForceValueChange) {
						StereoBuddy.InternalValue = lowVal;
					}
				}
			}
		}
		
		/// <summary>
		/// Drag the output fader button, if necessary.
		/// </summary>
		/// <param name="p">Current screen mouse position.</param>
		public override void OnMouseMove(Point p) {
			if (!adjusting) { return; }
			// Offset is measured from where the drag began rather than accumulated per move, so
			// rounding error never builds up; the +0.5 rounds positive offsets to the nearest
			// unit.
			InternalValue = adjustStartValue + (int)((p.X - adjustStartLocation.X) * adjScaleFactor + 0.5);
		}

		/// <summary>
		/// Preliminary calculations made in advance of rendering.
		/// </summary>
		public override void PrepRenderingFactors() {
			// Bails out before dividing by the value range or reading the button artwork, both of
			// which need a valid range and loaded images.
			if (boundary.IsEmpty || ButtonOnImage == null || !rangeValid) { return; }
			// Pushes this fader's value to its partner on every layout pass, so while linked the
			// buddy follows this control unless ForceValueChange is set.
			if (stereoLink && StereoBuddy != null && !ForceValueChange) {
				StereoBuddy.InternalValue = internalValue;
			}
			Point center = boundary.Center();
			slotRight = center.X + 111;
			slotLeft = center.X - 207;
			double slotWidth = slotRight - slotLeft;
			// Value units per pixel of slot, so OnMouseMove can turn a horizontal drag into a
			// value change; e.g. a range of 0..318 gives exactly 1.0.
			adjScaleFactor = (maxValue - minValue) / slotWidth;
			
			// Maps the value linearly onto the 318-pixel slot, rounding to the nearest pixel; e.g.
			// range 0..100 at value 50 puts the button centre 159 pixels right of slotLeft.
			buttonPosition.X = slotLeft + (int)((internalValue - minValue) / (double)(maxValue - minValue) * slotWidth + 0.5);
			buttonPosition.X -= ButtonOnImage.Width/2;
			buttonPosition.Y = boundary.Y + (int)PixelsPerInch/8;
			buttonPosition.Width = ButtonOnImage.Width;
			buttonPosition.Height = ButtonOnImage.Height;
		}

		/// <summary>
		/// This method is used to do all the work required to draw any artwork in the control's soft mask.
		/// </summary>
		/// <param name="gdi">Graphics object onto which to render the control artwork.</param>
		/// <param name="clipRect">When this rectangle is outside the control artwork area, nothing gets drawn.</param>
		public override void Render(Graphics gdi, Rectangle clipRect) {
			if (!boundary.IntersectsWith(clipRect) || !Visible) { return; }
			gdi.DrawImage(imageList[0], boundary);

			// Draw the fader button.
			if (buttonPosition != Rectangle.Empty) {
				if (selected) {
					// The top-left pixel colour is treated as transparent, so the button's
					// background corner colour must not appear in the knob itself.
					attr.SetColorKey(ButtonOnImage.GetPixel(0,0), ButtonOnImage.GetPixel(0,0));
					gdi.DrawImage(ButtonOnImage, buttonPosition, 0,0, ButtonOnImage.Width, ButtonOnImage.Height, GraphicsUnit.Pixel, attr);
				} else {
					attr.SetColorKey(ButtonOffImage.GetPixel(0,0), ButtonOffImage.GetPixel(0,0));
					gdi.DrawImage(ButtonOffImage, buttonPosition, 0,0, ButtonOffImage.Width, ButtonOffImage.Height, GraphicsUnit.Pixel, attr);
				}
			}

			string displayValue = UserValue;

			SizeF sz = gdi.MeasureString(displayValue, ReadoutFont);
			// Right-aligns the readout so its right edge sits 212 pixels right of centre, whatever
			// the text width.
			gdi.DrawString(displayValue, ReadoutFont, Brushes.Black,
				boundary.Center().X+212-(int)sz.Width,
				boundary.Center().Y-4);
		}
	}
}
