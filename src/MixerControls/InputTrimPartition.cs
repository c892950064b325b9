using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace MixerControls
{
    // Partition which displays the controls of one mixer input.
    public class InputTrimPartition : CanvasPartition
    {
        /// <summary>
        /// Setting the brush asks for the partition's whole boundary to be redrawn so the new
        /// background shows at once.
        /// </summary>
        public Brush InputBgColor
        {
            get { return inputBgColor; }
            set
            {
                inputBgColor = value;
                RenderRequest(boundary);
            }
        }

        public int RightColumnX;
        public int CurrentSepY;

        Pen sectionPen = new Pen(Color.LightGray, 5);
        Font sectionTitleFont = new Font("Arial", 36, FontStyle.Bold);

        Font eqLabelFont = new Font("Arial", 30, FontStyle.Bold);
        Font compLabelFont = new Font("Arial", 24, FontStyle.Bold);

        Brush dkGrayBrush = new SolidBrush(Color.FromArgb(64, 64, 64));

        protected Brush inputBgColor = Brushes.Black;

        /// <summary>
        /// Pass 0 draws the background and child controls, and pass 1 draws the border, so the
        /// border lands over everything drawn in pass 0.
        /// </summary>
        public override void Render(Graphics gdi, Rectangle clipRect, int pass)
        {
            // A partition outside the clip rectangle draws nothing in either pass.
            if (!(this.boundary.IntersectsWith(clipRect))) // nothing to do
                return;

            Rectangle dispRect = boundary;

            if (pass == (int)ePass.Background)
            {
                gdi.FillRectangle(bgColor, dispRect);
                foreach (MixerControl m in partitionControls)
                {
                    m.Render(gdi, clipRect);
                }
            }

            if (pass == (int)ePass.Overlay)
            {
                // draw a border around each partition so user can see separation
                sectionPen.Color = Color.LightGray;

                // Shrinking by half the margin on each side keeps the border inside the
                // partition's own gap, clear of neighbouring partitions.
                dispRect.Inflate(-(PartitionMargin / 2), -(PartitionMargin / 2));
                // This border is 5 wide whatever the shared border pen's width, and is drawn with a
                // pen of its own so that the shared pen keeps its width.
                using (Pen border = new Pen(BorderPen.Color, 5))
                    gdi.DrawRectangle(border, dispRect);
            }            
        }
    }
}
