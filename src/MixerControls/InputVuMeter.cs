/*
 * Renders an input VU meter. It draws a background image chosen by the clip state, a fixed column
 * of scale labels, and a stack of level boxes built from the bottom up. Lit boxes are green,
 * yellow or red according to the thresholds. Above the current level, dimmed boxes continue up to
 * the held persistent level. The update rate is static, so setting it on any instance changes the
 * value shared by all input meters and passes it on through mixerAmpInterface.SetCommand.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using RWey.Utilities.Extensions;

namespace MixerControls
{
    /// <summary>
    /// Ipput VU meter.  Specilaized version of VuMeter custom control to provide special capability
    /// for both control and rendering specific to the fader VU meter.
    /// </summary>
    public class InputVuMeter : VuMeter
    {
        public static Font IncrLineFont = null;
        public static Brush TextBrush = null;

        static StringFormat strFormat = new StringFormat();
        /// <summary>
        /// The rate is static, so one value is shared by every InputVuMeter instance and is kept
        /// separately from OutputVuMeter's own rate.
        /// </summary>
        static ushort updateRate = DEFAULT_UPDATE_RATE;        // input VU meter update rate in HZ

        [Description("Sets the update rate for all input VU meters.  Valid range is 0 to 30 reports per second.")]
        public ushort UpdateRate
        {
            get
            {
                return updateRate;
            }
            set
            {
                // Only an upper clamp is needed because a ushort cannot be negative. Setting 45
                // when the maximum is 30 stores and sends 30.
                if (value > MAX_UPDATE_RATE)
                    value = MAX_UPDATE_RATE;

                updateRate = value;

                // The command is sent on every set, even when the clamped value has not changed.
                mixerAmpInterface.SetCommand("", "ivuratpc", updateRate);
            }
        }

        public override void Render(Graphics gdi, Rectangle clipRect)
        {
            // Nothing is drawn outside the clip region or before a valid range exists.
            if (!boundary.IntersectsWith(clipRect) || !rangeValid)
                return;

            gdi.SmoothingMode = Parent.appState.GraphicsQuality;
            gdi.DrawImage(clipped ? imageList[1] : imageList[0], boundary);

            // Smoothing is switched off so the tick lines and boxes are drawn with crisp pixel
            // edges. The application's quality setting is put back at the end of Render.
            gdi.SmoothingMode = SmoothingMode.None;

            gdi.DrawLine(IncrLinesPen, boundary.X + 68, 1568, boundary.X + 80, 1568);
            gdi.DrawLine(IncrLinesPen, boundary.X + 96, 1568, boundary.X + 108, 1568);


            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            // The labels use absolute Y positions, not positions relative to boundary.Y, and are
            // spaced 40 pixels apart. "+6" is at 1478, "+3" at 1518, "0" at 1558 and shifted 1
            // pixel right, and so on down to "-INF" at 1798.
            Rectangle rc = new Rectangle(boundary.X + 63, 1478, 49, 20);
            gdi.DrawString("+6", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(0, 40);
            gdi.DrawString("+3", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(1, 40);
            gdi.DrawString("0", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(-1, 40);
            gdi.DrawString("-3", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(0, 40);
            gdi.DrawString("-9", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(0, 40);
            gdi.DrawString("-18", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(0, 40);
            gdi.DrawString("-30", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(0, 40);
            gdi.DrawString("-50", IncrLineFont, TextBrush, rc, strFormat);
            rc.Offset(0, 40);
            gdi.DrawString("-INF", IncrLineFont, TextBrush, rc, strFormat);


            // drawn boxes from bottom to top
            rc = new Rectangle();

            rc.Width = 37;
            rc.Height = 17;

            // The first box sits 99 pixels in from the right edge and 50 above the bottom. Each
            // later box moves up 20 pixels, which leaves a 3-pixel gap above each 17-pixel box.
            rc.X = boundary.Right - 99;
            rc.Y = boundary.Bottom - 50;

            for (int i = 0; i < NumOfBars; i++)
            {
                Brush brush;


                // Bars below currentLevel are lit. For example, with currentLevel 5,
                // yellowThreshold 6 and redThreshold 9, bars 0 to 4 are lime green.
                if (i < currentLevel)
                {
                    if (i < yellowThreshold)
                        brush = Brushes.LimeGreen;
                    else if (i < redThreshold)
                        brush = Brushes.Yellow;
                    else
                        brush = Brushes.Red;
                }
                else
                {
                    // Above the live level, bars are drawn dimmed only up to persistentLevel. The
                    // loop then stops, so higher bars show only the background image. Continuing
                    // the example with persistentLevel 8, bar 5 is dark green, bars 6 and 7 are
                    // dark yellow, and drawing ends at bar 8.
                    if (i >= persistentLevel)
                        break;
                    if (i < yellowThreshold)
                        brush = DarkGreenBrush;
                    else if (i < redThreshold)
                        brush = DarkYellowBrush;
                    else
                        brush = DarkRedBrush;
                }

                gdi.FillRectangle(brush, rc);
                rc.Offset(0, -20);
            }

            gdi.SmoothingMode = Parent.appState.GraphicsQuality;
        }
    }
}
