/*
 * Renders a horizontal output VU meter. It draws a background image chosen by the clip state, then
 * a row of level boxes from left to right, lit or dimmed by the same threshold rules as the input
 * meter. Hidden meters draw nothing. The update rate is static and shared by all output meters,
 * and setting it clamps the value and sends it through mixerAmpInterface.SetCommand.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace MixerControls
{
    /// <summary>
    /// Output VU meter.  Specilaized version of VuMeter custom control to provide special capability
    /// for both control and rendering specific to the the Mixer main and fader VU meters.
    /// </summary>
    public class OutputVuMeter : VuMeter
    {
        /// <summary>
        /// This static rate belongs to output meters only and is kept apart from InputVuMeter's
        /// rate.
        /// </summary>
        static ushort updateRate = DEFAULT_UPDATE_RATE;        // output VU meter update rate in HZ

        [Description("Sets the update rate for all output VU meters.  Valid range is 0 to 30 reports per second.")]
        public ushort UpdateRate
        {
            get
            {
                return updateRate;
            }
            set
            {
                if (value > MAX_UPDATE_RATE)
                    value = MAX_UPDATE_RATE;

                updateRate = value;

                // The command is sent on every set, carrying the clamped value.
                mixerAmpInterface.SetCommand("", "ovuratpc", updateRate);
            }
        }

        public override void Render(Graphics gdi, Rectangle clipRect)
        {
            // Unlike the input meter, this also skips drawing when the control is not visible.
            if (!boundary.IntersectsWith(clipRect) || !rangeValid || !this.Visible)
                return;

            gdi.SmoothingMode = Parent.appState.GraphicsQuality;
            gdi.DrawImage(clipped ? imageList[1] : imageList[0], boundary);

            gdi.SmoothingMode = SmoothingMode.None;

            // drawn boxes from top to bottom
            Rectangle rc = new Rectangle();

            rc.Width = 17;
            rc.Height = 37;

            // The first box is 31 pixels in and 21 pixels down from the top-left corner. Each
            // later box moves 20 pixels right, leaving a 3-pixel gap beside each 17-pixel box.
            rc.X = boundary.Left + 31;
            rc.Y = boundary.Top + 21;

            for (int i = 0; i < NumOfBars; i++)
            {
                Brush brush;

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
                    // Drawing stops at persistentLevel. For example, with currentLevel 3 and
                    // persistentLevel 3, only the three lit boxes are drawn over the background
                    // image.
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
                rc.Offset(20, 0);
            }

            // The application's smoothing setting is put back after the boxes are drawn.
            gdi.SmoothingMode = Parent.appState.GraphicsQuality;
        }
    }
}
