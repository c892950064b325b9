/*
 * In the background pass, fills the partition except for half the margin on its left, renders
 * every control, draws an optional logo 50 pixels below BottomKnobY, and draws an optional centre
 * bitmap at the bottom-left corner of the first MainVuMeter found. In the overlay pass, draws an
 * inset border and four evenly spaced horizontal lines.
 */
using System.Drawing;

namespace MixerControls
{
    class OutputPartition : CanvasPartition
    {
        public eStereoChannel StereoChannel;

        public int BottomKnobY;
        public Bitmap LogoBmp;
        public Bitmap vuCenterBmp;

        public override void Render(Graphics gdi, Rectangle clipRect, int pass)
        {
            if (!boundary.IntersectsWith(clipRect))
                return;
            if (pass == (int)ePass.Background)
            {
                int xVu = 0, yVu = 0;
                Rectangle rc = new Rectangle(boundary.Left + PartitionMargin / 2, boundary.Top, boundary.Width - PartitionMargin / 2, boundary.Height);
                gdi.FillRectangle(bgColor, rc);
                foreach (MixerControl ctrl in partitionControls)
                {
                    ctrl.Render(gdi, clipRect);

                    // Only the first MainVuMeter's position is recorded. If there is none, the
                    // centre bitmap is drawn at X 0, Y -2.
                    if (xVu == 0 && ctrl is MainVuMeter)
                    {
                        xVu = ctrl.Boundary.Left;
                        yVu = ctrl.Boundary.Bottom;
                    }
                }

                if (LogoBmp != null)
                {
                    rc = new Rectangle(boundary.X + 120, (BottomKnobY + 50), LogoBmp.Width, LogoBmp.Height);
                    gdi.DrawImage(LogoBmp, rc);
                }

                if (vuCenterBmp != null)
                {
                    rc = new Rectangle(xVu, (yVu - 2), vuCenterBmp.Width, vuCenterBmp.Height);
                    gdi.DrawImage(vuCenterBmp, rc);
                }
            }

            if (pass == (int)ePass.Overlay)
            {
                Rectangle rc = boundary;
                rc.Inflate(-(PartitionMargin / 2), -(PartitionMargin / 2));
                // Adding back half the margin puts the border's bottom edge on boundary.Bottom,
                // while the top and sides stay inset.
                rc.Height += PartitionMargin / 2;

                gdi.DrawRectangle(BorderPen, rc);

                // The lines use absolute Y positions. For example, with BottomKnobY 820 and
                // PartitionMargin 20, spacing is (820-10)/4 = 202 and the lines fall at 212, 414,
                // 616 and 818.
                int spacing = (BottomKnobY - PartitionMargin / 2) / 4;
                int y = PartitionMargin + spacing - (PartitionMargin / 2);
                for (int i = 0; i < 4; i++)
                {
                    gdi.DrawLine(BorderPen, rc.Left, y, rc.Right, y);
                    y += spacing;
                }
            }
        }
    }
}
