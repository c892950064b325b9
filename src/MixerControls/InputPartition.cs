/*
 * Draws an input channel strip. The background is split at BottomKnobY: the upper part uses the
 * partition's own colour and the lower part the colour shared by all input partitions. Child
 * controls are then painted over it. The overlay adds a border, the split line and three
 * horizontal rules spaced KnobHeight apart.
 */
using System.Drawing;

namespace MixerControls {
	public class InputPartition : CanvasPartition {
		public static Brush InputBgColor = Brushes.Black;

		public eStereoChannel StereoChannel;
		public int BottomKnobY;
		/// <summary>
		/// Static, so one knob height spaces the rules in every input partition.
		/// </summary>
		public static int KnobHeight;

		public static Pen HorizontalLinePen = Pens.Black;

		public override void Render(Graphics gdi, Rectangle clipRect, int pass) {
			if (!boundary.IntersectsWith(clipRect))
				return;

			if (pass == (int)ePass.Background) {
				Rectangle topRect = new Rectangle(boundary.Left, boundary.Top, boundary.Width, BottomKnobY);
				gdi.FillRectangle(this.bgColor, topRect);
				Rectangle bottomRect = new Rectangle(boundary.Left, BottomKnobY, boundary.Width, boundary.Height - BottomKnobY);
				gdi.FillRectangle(InputPartition.InputBgColor, bottomRect);

				// Bg rendering has to take place here
				foreach (MixerControl mc in partitionControls)
					mc.Render(gdi, clipRect);
			}

			if (pass == (int)ePass.Overlay) {
				Rectangle trimRect = boundary;
				trimRect.Inflate(-PartitionMargin / 2, -PartitionMargin / 2);
				// Inflate reduced the height by a full margin. Adding half back puts the border's
				// bottom edge on the boundary's bottom, while the top stays inset.
				trimRect.Height += PartitionMargin / 2;

				// Render partition overlay stuff
				gdi.DrawRectangle(InputPartition.BorderPen, trimRect);

				gdi.DrawLine(BorderPen, trimRect.Left, BottomKnobY, trimRect.Right, BottomKnobY);

				int dashY = boundary.Top + PartitionMargin / 2 + InputPartition.KnobHeight;
				// The rules fall at one, two and three knob heights below the top margin: with a
				// KnobHeight of 100, a margin of 20 and a top of 0, at y = 110, 210 and 310.
				for (int i = 1; i < 4; ++i) {
					// Middle section: fill the entire thing.
					gdi.DrawLine(InputPartition.HorizontalLinePen, boundary.Left + PartitionMargin / 2 + 4, dashY, boundary.Right - PartitionMargin / 2, dashY);
					dashY += InputPartition.KnobHeight;
				}
			}
		}
	}
}
