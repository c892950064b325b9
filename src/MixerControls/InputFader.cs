/*
 * A vertical fader control. PrepRenderingFactors turns the value into a pixel height inside a
 * 320-pixel slot and sets the scale that OnMouseMove uses to turn vertical drag distance back into
 * a value. Render then draws the background image, tick marks, the button at that height and a
 * text readout. When StereoLink is on, each value change is copied to StereoBuddy.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using RWey.Utilities;
using RWey.Utilities.Extensions;

namespace MixerControls {
	public class InputFader : MixerControl {
		private Rectangle buttonPosition = Rectangle.Empty;
		/// <summary>
		/// Value units per slot pixel: a range of 0..640 over the 320-pixel slot gives 2.0.
		/// </summary>
		private double adjScaleFactor = 1.0;

		/// <summary>
		/// These are shared by every fader. While ButtonOnImage is null, PrepRenderingFactors
		/// returns early and the button is not placed.
		/// </summary>
		public static Bitmap ButtonOffImage = null, ButtonOnImage = null;
		public static Font ReadoutFont = null;
		public static Pen IncrLinePen = null;
		public static Font IncrLineFont = null;
		public static Brush TextBrush = null;

		private int slotTop, slotBottom;

		private bool stereoLink = false;
		public bool StereoLink {
			get { return stereoLink; }
			set {
				stereoLink = value;
				if (stereoLink && StereoBuddy != null) {
					// On linking, both faders settle on the lower of the two values: 50 and 80
					// both become 50.
					int newVal = (InternalValue < StereoBuddy.InternalValue) ? InternalValue : StereoBuddy.InternalValue;
					InternalValue = newVal;
					if (!MixerControl.ForceValueChange)
						StereoBuddy.InternalValue = newVal;
				}
			}
		}
		public MixerControl StereoBuddy = null;

		static ImageAttributes attr = new ImageAttributes();


		public override void OnMouseMove(Point p) {
			if (!adjusting)
				return;

			// Moving up (smaller Y) raises the value. For example, a start value of 100, a move of
			// 10 px up and a scale of 2.0 give 100 + (int)20.5 = 120. The InternalValue setter
			// clamps the result to the range.
			InternalValue = adjustStartValue + (int)((adjustStartLocation.Y - p.Y) * adjScaleFactor + 0.5);
		}

		public override void PrepRenderingFactors() {
			if (boundary.IsEmpty || ButtonOnImage == null || !rangeValid)
				return;

			// This runs on every value change. If the buddy mirrors the value back, the equal
			// value is dropped by the InternalValue early return.
			if (stereoLink && StereoBuddy != null && !MixerControl.ForceValueChange)
				StereoBuddy.InternalValue = this.internalValue;

			Point center = boundary.Center();

			// The slot runs from 130 px above centre to 190 px below it, so it is 320 px long.
			slotTop = center.Y - 130;
			slotBottom = center.Y + 190;

			double totalLength = slotBottom - slotTop;
			adjScaleFactor = (maxValue - minValue) / totalLength;
			// The minimum value sits at the slot bottom. With a range of 0..320 and a value of
			// 160, Y = 1 + (centre+190) - 160 = centre+31. Half the button height is then
			// subtracted so the button is centred on that point.
			buttonPosition.Y = 1 + slotBottom - (int)((double)(internalValue - minValue) / (maxValue - minValue) * totalLength + 0.5);
			buttonPosition.Y -= ButtonOnImage.Height / 2;
			buttonPosition.X = boundary.X + (int) PixelsPerInch / 16;
			buttonPosition.Width = ButtonOnImage.Width;
			buttonPosition.Height = ButtonOnImage.Height;
		}

		public override void Render(Graphics gdi, Rectangle clipRect) {
			if (!boundary.IntersectsWith(clipRect))
				return;

			gdi.DrawImage(imageList[0], boundary);

			// Ticks fall every 40 px across the 320-px slot, giving nine rows, each drawn as a
			// pair on either side of the slot.
			for (int y = slotTop; y <= slotBottom; y += 40) {
				gdi.DrawLine(IncrLinePen, boundary.X + 23, y, boundary.X + 43, y);
				gdi.DrawLine(IncrLinePen, boundary.X + 76, y, boundary.X + 96, y);
			}

			// The button is always the same size, so for the slotTop..slotBottom range to work,
			// we need to adjust for the button height at each final y render location
			if (buttonPosition != Rectangle.Empty) {
				if (selected) {
					// The colour at pixel (3,3) is keyed out as transparent. attr is static, so
					// the key is reset before each draw.
					attr.SetColorKey(ButtonOnImage.GetPixel(3, 3), ButtonOnImage.GetPixel(3, 3));
					gdi.DrawImage(ButtonOnImage, buttonPosition, -4, 0, ButtonOnImage.Width, ButtonOnImage.Height, GraphicsUnit.Pixel, attr);
				}
				else {
					attr.SetColorKey(ButtonOffImage.GetPixel(3, 3), ButtonOffImage.GetPixel(3, 3));
					gdi.DrawImage(ButtonOffImage, buttonPosition, -4, 0, ButtonOffImage.Width, ButtonOffImage.Height, GraphicsUnit.Pixel, attr);
				}
			}

			// Draw current value readout
			string value = this.UserValue;
			SizeF extent = gdi.MeasureString(value, ReadoutFont);
			// The readout is right-aligned so it ends 32 px right of centre, and it sits 64 px
			// above slotTop.
			gdi.DrawString(value, ReadoutFont, Brushes.Black, boundary.Center().X + 32 - (int) extent.Width, boundary.Center().Y - 194);
		}
	}
}
