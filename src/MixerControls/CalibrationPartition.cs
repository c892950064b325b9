/*
 * Draws a calibration screen on the canvas in two passes. The background pass fills the partition
 * and lets each child control render itself. The overlay pass then paints titles, separator lines
 * and unit labels on top. Layout depends on two public positions, RightColumnX for the right-hand
 * column and CurrentSepY for the separator above the current section, while other text sits at
 * fixed coordinates. Which of the two loop messages are set decides the extra labels the overlay
 * shows.
 */
using System.Drawing;
using System.Windows.Forms;
using RWey.Utilities.Extensions;

namespace MixerControls
    {
    public class CalibrationPartition : CanvasPartition
        {
        /// <summary>
        /// These setters only store the text and request no redraw, unlike InputBgColor, so a new
        /// message appears on the next render.
        /// </summary>
        public string LoopAMsg { set { loopAMsg = value; } }
        public string LoopBMsg { set { loopBMsg = value; } }
        public int RightColumnX;
        public int CurrentSepY;
        private Pen sectionPen = new Pen(Color.LightGray, 5);
        private Font sectionTitleFont = new Font("Arial", 36, FontStyle.Bold);
        private Font eqLabelFont = new Font("Arial", 30, FontStyle.Bold);
        private Font compLabelFont = new Font("Arial", 24, FontStyle.Bold);
        private Brush dkGrayBrush = new SolidBrush(Color.FromArgb(64, 64, 64));
        private string loopAMsg = string.Empty;
        private string loopBMsg = string.Empty;
        protected Brush inputBgColor = Brushes.Black;
        public Brush InputBgColor
            {
            get { return inputBgColor; }
            // Setting the colour asks for the partition's whole boundary to be redrawn.
            set { inputBgColor = value; RenderRequest(boundary); }
            }
        // --------------------------------------------------------------------
        // Render - Overload of CanvasPartition.Render
        // --------------------------------------------------------------------
        public override void Render(Graphics gdi, Rectangle clipRect, int pass)
            {
            // A clip rectangle that misses the partition skips both passes.
            if (!boundary.IntersectsWith(clipRect)) return;

            Rectangle r = boundary;

            if (pass == (int)ePass.Background)
                {
                gdi.FillRectangle(bgColor, r);
                foreach (MixerControl mc in partitionControls)
                    { mc.Render(gdi, clipRect); }
                }

            if (pass == (int)ePass.Overlay)
                {
                // sectionPen changes colour between lines, so it is reset to light gray at the
                // start of each overlay pass.
                sectionPen.Color = Color.LightGray;
                // Shrinks the frame by half the margin on each side; for example, a margin of 20
                // moves every edge inward by 10.
                r.Inflate(-(PartitionMargin / 2), -(PartitionMargin / 2));
                gdi.DrawString("Loop", sectionTitleFont, Brushes.DarkBlue, 75, 40);
                gdi.DrawString("Calibration Control", sectionTitleFont, Brushes.DarkBlue, 300, 40);
                // The x position is half the frame's width minus 200, so a frame 1600 wide places
                // the title at x 600.
                gdi.DrawString("Average Current", sectionTitleFont, Brushes.DarkBlue, (r.Right - r.Left) / 2 - 200, CurrentSepY + 30);
                gdi.DrawLine(sectionPen, r.Left, 110, r.Right, 110);
                gdi.DrawLine(sectionPen, r.Left, CurrentSepY + 110, r.Right, CurrentSepY + 110);

                sectionPen.Color = Color.FromArgb(80, 80, 80);
                gdi.DrawLine(sectionPen, RightColumnX + 170, r.Top + 90, RightColumnX + 170, CurrentSepY);

                sectionPen.Color = Color.FromArgb(112, 112, 112);
                // This line sits halfway between the separator at y 110 and CurrentSepY; for
                // example, CurrentSepY 810 gives y 460.
                gdi.DrawLine(sectionPen, RightColumnX, 110 + (CurrentSepY - 110) / 2, r.Right, 110 + (CurrentSepY - 110) / 2);

                gdi.DrawString("Frequency", eqLabelFont, Brushes.DarkGreen, 490, 510);
                gdi.DrawString("dB", eqLabelFont, Brushes.DarkGreen, RightColumnX + 50, 300);
                gdi.DrawString("Hz", eqLabelFont, Brushes.DarkGreen, RightColumnX + 50, 650);

                // With only loop A set, its message is drawn with an Offset label. With both set,
                // both messages are drawn with a second Amps label. Otherwise, including when only
                // loop B is set, the Volume label is drawn and no loop message appears.
                if (loopAMsg != string.Empty && loopBMsg == string.Empty)
                    {
                    gdi.DrawString(loopAMsg, eqLabelFont, Brushes.Black, 50, CurrentSepY+200);
                    gdi.DrawString("Offset", eqLabelFont, Brushes.DarkGreen, 535, 160);
                    }
                else if (loopAMsg != string.Empty && loopBMsg != string.Empty)
                    {
                    gdi.DrawString(loopAMsg, eqLabelFont, Brushes.Black, 50, CurrentSepY + 200);
                    gdi.DrawString(loopBMsg, eqLabelFont, Brushes.Black, 50, CurrentSepY + 300);
                    gdi.DrawString("Amps", eqLabelFont, Brushes.DarkGreen, 1000, CurrentSepY + 300);
                    }
                else
                    {
                    gdi.DrawString("Volume", eqLabelFont, Brushes.DarkGreen, 515, 160);
                    }

                // This Amps label is drawn on every overlay pass, beside the loop A message row.
                gdi.DrawString("Amps", eqLabelFont, Brushes.DarkGreen, 1000, CurrentSepY + 200);

                sectionPen.Color = Color.LightGray;
                gdi.DrawRectangle(BorderPen, r);
                // The border line at CurrentSepY closes off the upper section, and the right
                // column divider stops at that same line.
                gdi.DrawLine(BorderPen, r.Left, CurrentSepY, r.Right, CurrentSepY);
                // BorderPen is shared, so the thicker column divider is drawn with a pen of its own.
                using (Pen divider = new Pen(BorderPen.Color, 10))
                    gdi.DrawLine(divider, RightColumnX, r.Top, RightColumnX, CurrentSepY);
                }
            }
        } // class CalibrationPartition
    }
