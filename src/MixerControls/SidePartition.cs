/*
 * In the background pass, fills the partition except for half the margin on its left and renders
 * every control. In the overlay pass, draws an inset border and a horizontal divider after every
 * second column step.
 */
using System.Drawing;

namespace MixerControls
{
    class SidePartition : CanvasPartition
    {
        public static int ControlWidth;

        public int ColumnCount;
        public int ColumnWidth;

        public override void Render(Graphics gdi, Rectangle clipRect, int pass)
        {
            if (!boundary.IntersectsWith(clipRect))
                return;
            if (pass == (int)ePass.Background)
            {
                Rectangle rc = new Rectangle(boundary.Left + PartitionMargin / 2, boundary.Top, boundary.Width - PartitionMargin / 2, Boundary.Height);
                gdi.FillRectangle(BgColor, rc);

                foreach (MixerControl ctrl in partitionControls)
                {
                    ctrl.Render(gdi, clipRect);
                }
            }

            if (pass == (int)ePass.Overlay)
            {
                Rectangle rc = boundary;
                rc.Inflate(-PartitionMargin / 2, -PartitionMargin / 2);

                gdi.DrawRectangle(BorderPen, rc);

                int left = boundary.Left + PartitionMargin / 2;
                int right = boundary.Right - PartitionMargin / 2;
                // Lines fall only on even steps. For example, with boundary.Y 0, PartitionMargin
                // 20, ColumnWidth 100 and ColumnCount 5, y starts at 110 and lines are drawn at
                // 210 and 410.
                int y = boundary.Y + PartitionMargin / 2 + ColumnWidth;
                for (int i = 1; i <= ColumnCount; i++)
                {
                    if (i % 2 == 0)
                        gdi.DrawLine(BorderPen, left, y, right, y);
                    y += ColumnWidth;
                }
            }
        }
    }
}
