/*
 * Draws a partition in two passes chosen by the pass argument. The background pass fills bgColor
 * and renders every control in partitionControls. The overlay pass draws section titles, labels
 * and divider lines. Most of these sit at fixed pixel positions, and some are placed by the public
 * layout fields RightColumnX, AgcSepY, AgcKnobSpacing and OutputSepY. When OutputChannel is 2 or
 * less, the full layout is drawn with the AGC, Filters and Output Delay sections. Any other
 * channel gets only the equalizer layout. Setting InputBgColor asks for the whole boundary to be
 * redrawn.
 */
using System.Drawing;
using RWey.Utilities.Extensions;

namespace MixerControls
{
    public class OutputFxPartiion : CanvasPartition
    {
        /// <summary>
        /// This pen is shared across the overlay drawing, and its Color is changed several times
        /// within it. Each line takes whichever color was set most recently, so reordering the draw
        /// calls changes line colors.
        /// </summary>
        private Pen sectionPen = new Pen(Color.LightGray, 5f);
        private Font sectionTitleFont = new Font("Arial", 36f, FontStyle.Bold);
        private Font eqLabelFont = new Font("Arial", 30f, FontStyle.Bold);
        private Font compLabelFont = new Font("Arial", 24f, FontStyle.Bold);
        private Brush dkGrayBrush = new SolidBrush(Color.FromArgb(64, 64, 64));

        /// <summary>
        /// RightColumnX is the X of the thick column divider. Equalizer and AGC lines run from the
        /// left edge to this X, and filter and output lines run from here to the right edge.
        /// </summary>
        public int RightColumnX;
        /// <summary>
        /// AgcSepY is the Y of the border line that closes the equalizer area. It also ends the
        /// vertical line at X 160 and is the base offset for the AGC title and labels.
        /// </summary>
        public int AgcSepY;
        public int AgcKnobSpacing;
        public int CompKnobSpacing;
        /// <summary>
        /// OutputSepY is the Y of the line above the output section, and the base offset for the
        /// Output and Delay titles.
        /// </summary>
        public int OutputSepY;
        public int OutputChannel;
        public bool LoopMode;
        public bool AgcCustomPreset;

        protected Brush inputBgColor = Brushes.Black;
        public Brush InputBgColor
        {
            get
            {
                return inputBgColor;
            }
            set
            {
                inputBgColor = value;
                // Any change requests a repaint of the whole partition, not only the changed area.
                RenderRequest(boundary);
            }
        }

        public override void Render(Graphics gdi, Rectangle clipRect, int pass)
        {
            if (!boundary.IntersectsWith(clipRect))
                return;

            Rectangle rc = boundary;
            if (pass == (int)ePass.Background)
            {
                // The fill comes before the controls, so the controls draw over the background.
                gdi.FillRectangle(bgColor, rc);

                foreach (MixerControl ctrl in partitionControls)
                    ctrl.Render(gdi, clipRect);
            }

            if (pass == (int)ePass.Overlay)
            {
                // The color is reset at the start of each overlay pass because the previous pass
                // left it set to a darker gray.
                sectionPen.Color = Color.LightGray;
                // The rectangle shrinks by half the margin on every side. With PartitionMargin 20,
                // it moves in 10 pixels and loses 20 pixels of width and height.
                rc.Inflate(-(PartitionMargin / 2), -(PartitionMargin / 2));

                if (OutputChannel <= 2)
                {
                    gdi.DrawString("Equalizer", sectionTitleFont, Brushes.DarkBlue, 415f, 40f);

                    gdi.DrawLine(sectionPen, rc.Left, 120, RightColumnX, 120);
                    // The AGC title and its separator appear only in loop mode or on channel 2.
                    // Channels 0 and 1 without loop mode have no AGC heading.
                    if (LoopMode || OutputChannel == 2)
                    {
                        gdi.DrawString("AGC", sectionTitleFont, Brushes.DarkBlue, 470f, AgcSepY + 40);
                        gdi.DrawLine(sectionPen, rc.Left, (AgcSepY + 150), RightColumnX, (AgcSepY + 150));
                    }

                    // The darker gray is used for the vertical line at X 160, from Y 120 down to
                    // AgcSepY, and for the horizontal line at Y 220.
                    sectionPen.Color = Color.FromArgb(80, 80, 80);
                    gdi.DrawLine(sectionPen, 160, 120, 160, AgcSepY);

                    gdi.DrawLine(sectionPen, rc.Left, 220, RightColumnX, 220);

                    // The lighter gray then applies to the line at Y 420.
                    sectionPen.Color = Color.FromArgb(112, 112, 112);
                    gdi.DrawLine(sectionPen, rc.Left, 420, RightColumnX, 420);

                    gdi.DrawString("Bass", eqLabelFont, Brushes.DarkGreen, 265f, 160f);
                    gdi.DrawString("Mid", eqLabelFont, Brushes.DarkGreen, 480f, 160f);
                    gdi.DrawString("Treble", eqLabelFont, Brushes.DarkGreen, 650f, 160f);
                    if (LoopMode || OutputChannel == 2)
                    {
                        gdi.DrawString("Metal", eqLabelFont, Brushes.DarkGreen, 865f, 130f);
                        gdi.DrawString("Comp", eqLabelFont, Brushes.DarkGreen, 860f, 170f);
                    }
                    gdi.DrawString("Hz", eqLabelFont, Brushes.DarkGreen, 60f, 300f);
                    gdi.DrawString("dB", eqLabelFont, Brushes.DarkGreen, 60f, 500f);

                    if (LoopMode || OutputChannel == 2)
                    {
                        gdi.DrawString("Level", eqLabelFont, Brushes.DarkGreen, 260f, AgcSepY + 190);
                        if (AgcCustomPreset)
                        {
                            // The custom preset adds three knob labels stepped by AgcKnobSpacing.
                            // With a spacing of 200, Hold is at X 465, Attack at 650 and Release
                            // at 840, each on the same row as Level.
                            gdi.DrawString("Hold", eqLabelFont, Brushes.DarkGreen, 265 + AgcKnobSpacing, AgcSepY + 190);
                            gdi.DrawString("Attack", eqLabelFont, Brushes.DarkGreen, 250 + AgcKnobSpacing * 2, AgcSepY + 190);
                            gdi.DrawString("Release", eqLabelFont, Brushes.DarkGreen, 240 + AgcKnobSpacing * 3, AgcSepY + 190);
                        }
                        // Off and Max mark the two ends below the first AGC knob, 395 pixels below
                        // AgcSepY.
                        gdi.DrawString("Off", compLabelFont, Brushes.DarkGreen, 235f, AgcSepY + 395);
                        gdi.DrawString("Max", compLabelFont, Brushes.DarkGreen, 335f, AgcSepY + 395);
                    }

                    // The color is set back to light gray before the right column's section lines
                    // are drawn.
                    sectionPen.Color = Color.LightGray;
                    gdi.DrawString("Filters", sectionTitleFont, Brushes.DarkBlue, 1105f, 40f);
                    gdi.DrawString("Output", sectionTitleFont, Brushes.DarkBlue, 1095f, OutputSepY + 15);
                    gdi.DrawString("Delay", sectionTitleFont, Brushes.DarkBlue, 1112f, OutputSepY + 75);

                    gdi.DrawLine(sectionPen, RightColumnX, 120, rc.Right, 120);
                    gdi.DrawLine(sectionPen, RightColumnX, (OutputSepY + 150), rc.Right, (OutputSepY + 150));

                    gdi.DrawString("High Pass", compLabelFont, dkGrayBrush, 1098f, 250f);
                    gdi.DrawString("Low Pass", compLabelFont, dkGrayBrush, 1103f, 375f);

                    // BorderPen lines are drawn last in this branch, so they lie on top of the
                    // section lines they cross.
                    gdi.DrawLine(BorderPen, RightColumnX, OutputSepY, rc.Right, OutputSepY);

                    gdi.DrawRectangle(BorderPen, rc);
                    gdi.DrawLine(BorderPen, rc.Left, AgcSepY, RightColumnX, AgcSepY);

                    // The column divider is drawn twice as thick, with a pen of its own because
                    // BorderPen is shared by later drawing.
                    using (Pen divider = new Pen(BorderPen.Color, 10f))
                        gdi.DrawLine(divider, RightColumnX, rc.Top, RightColumnX, rc.Bottom);
                } else
                {
                    // The reduced layout keeps only the equalizer section. There is no AGC,
                    // Filters or Output title, and the Metal and Comp labels appear only in loop
                    // mode or on channel 4.
                    gdi.DrawString("Equalizer", sectionTitleFont, Brushes.DarkBlue, 415f, 40f);

                    gdi.DrawLine(sectionPen, rc.Left, 120, RightColumnX, 120);

                    sectionPen.Color = Color.FromArgb(80, 80, 80);
                    gdi.DrawLine(sectionPen, 160, 120, 160, AgcSepY);

                    gdi.DrawLine(sectionPen, rc.Left, 220, RightColumnX, 220);

                    sectionPen.Color = Color.FromArgb(112, 112, 112);
                    gdi.DrawLine(sectionPen, rc.Left, 420, RightColumnX, 420);

                    gdi.DrawString("Bass", eqLabelFont, Brushes.DarkGreen, 265f, 160f);
                    gdi.DrawString("Mid", eqLabelFont, Brushes.DarkGreen, 480f, 160f);
                    gdi.DrawString("Treble", eqLabelFont, Brushes.DarkGreen, 650f, 160f);
                    if (LoopMode || OutputChannel == 4)
                    {
                        gdi.DrawString("Metal", eqLabelFont, Brushes.DarkGreen, 865f, 130f);
                        gdi.DrawString("Comp", eqLabelFont, Brushes.DarkGreen, 860f, 170f);
                    }
                    gdi.DrawString("Hz", eqLabelFont, Brushes.DarkGreen, 60f, 300f);
                    gdi.DrawString("dB", eqLabelFont, Brushes.DarkGreen, 60f, 500f);

                    gdi.DrawRectangle(BorderPen, rc);
                    gdi.DrawLine(BorderPen, rc.Left, AgcSepY, RightColumnX, AgcSepY);

                    using (Pen divider = new Pen(BorderPen.Color, 10f))
                        gdi.DrawLine(divider, RightColumnX, rc.Top, RightColumnX, rc.Bottom);
                }
            }
        }
    }
}
