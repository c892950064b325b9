/*
 * Draws a visible label that meets the clip area: an optional border, then the first image
 * stretched to its boundary, then Name centred over both.
 */
using System.Drawing;

namespace MixerControls
{
    public class MixerLabel : MixerControl
    {
        public Pen BorderPen;
        public bool HasBorder;
        public Font TextFont;
        public Brush TextBrush;

        static StringFormat strFormat = new StringFormat();

        public override void Render(Graphics gdi, Rectangle clipRect)
        {
            if (!(boundary.IntersectsWith(clipRect)) || !Visible) // nothing to do
                return;

            if (HasBorder)
                gdi.DrawRectangle(BorderPen, this.boundary);

            if (imageList[0] != null)
                gdi.DrawImage(imageList[0], this.boundary);

            // The format object is static and shared by every label, so its alignment is set on
            // each call.
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;
            gdi.DrawString(Name, TextFont, TextBrush, boundary, strFormat);
        }
    }
}
