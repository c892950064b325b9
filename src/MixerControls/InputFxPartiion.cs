/*
 * Paints an effects partition with equalizer, compressor and high-pass filter sections. Render is
 * called with a pass number. The Background pass fills the area and lets each child control draw
 * itself. The Overlay pass adds titles, separator lines, row and knob labels, and borders. Most
 * coordinates are fixed. The caller supplies RightColumnX, CompressorSepY and CompKnobSpacing to
 * place the column divider, the equalizer/compressor split and the compressor label spacing.
 */
using System.Drawing;

namespace MixerControls {
    public class InputFxPartiion: CanvasPartition {
        /// <summary>
        /// X of the divider between the equalizer/compressor area and the high-pass column.
        /// </summary>
        public int RightColumnX;
        /// <summary>
        /// Y of the line separating the equalizer section from the compressor section; compressor
        /// titles and labels are offset from it.
        /// </summary>
        public int CompressorSepY;
        /// <summary>
        /// Horizontal step between successive compressor knob labels.
        /// </summary>
        public int CompKnobSpacing;

        /// <summary>
        /// This pen changes colour several times during the overlay, so its colour is set again at
        /// the start of each overlay pass.
        /// </summary>
        Pen sectionPen = new Pen(Color.LightGray, 5.0F);
        Font sectionTitleFont = new Font("Arial", 36, FontStyle.Bold);
        Font eqLabelFont = new Font("Arial", 30, FontStyle.Bold);
        Font compLabelFont = new Font("Arial", 24, FontStyle.Bold);

        Brush dkGrayBrush = new SolidBrush(Color.FromArgb(64, 64, 64));

        protected Brush inputBgColor = Brushes.Black;
        /// <summary>
        /// Setting it requests a repaint of the whole partition.
        /// </summary>
        public Brush InputBgColor {
            get { return inputBgColor; }
            set {
                inputBgColor = value;
                RenderRequest(boundary);
            }
        }

        public override void Render(Graphics gdi, Rectangle clipRect, int pass) {
            if (!boundary.IntersectsWith(clipRect))
                return;

            // Rectangle is a struct, so inflating trimRect leaves boundary untouched.
            Rectangle trimRect = boundary;

            if (pass == (int)ePass.Background) {
                gdi.FillRectangle(bgColor, trimRect);
                // Controls are painted in the background pass, so overlay lines and labels drawn
                // afterward lie on top of them.
                foreach (MixerControl mc in this.partitionControls) {
                    mc.Render(gdi, clipRect);
                }
            }

            if (pass == (int)ePass.Overlay) {
                sectionPen.Color = Color.LightGray;

                // A negative inflate shrinks each side: a margin of 20 pulls every edge in by 10.
                trimRect.Inflate(-PartitionMargin / 2, -PartitionMargin / 2);

                // Equalizer title
                gdi.DrawString("Equalizer", sectionTitleFont, Brushes.DarkBlue, 400, 40);

                gdi.DrawString("Compressor", sectionTitleFont, Brushes.DarkBlue, 360, CompressorSepY + 30);

                gdi.DrawLine(sectionPen, trimRect.Left, 120, RightColumnX, 120);
                gdi.DrawLine(sectionPen, trimRect.Left, CompressorSepY + 110, RightColumnX, CompressorSepY + 110);

                sectionPen.Color = Color.FromArgb(80, 80, 80);

                // This vertical line separates the Hz/dB row labels from the band columns, running
                // from the title rule down to the compressor split.
                gdi.DrawLine(sectionPen, 160, 120, 160, CompressorSepY);

                // The rules at 220, 420 and 620 frame two rows: Hz sits between 220 and 420, and
                // dB between 420 and 620.
                gdi.DrawLine(sectionPen, trimRect.Left, 220, RightColumnX, 220);
                sectionPen.Color = Color.FromArgb(112, 112, 112);
                gdi.DrawLine(sectionPen, trimRect.Left, 420, RightColumnX, 420);
                gdi.DrawLine(sectionPen, trimRect.Left, 620, RightColumnX, 620);

                // EQ Band Labels
                gdi.DrawString("Bass", eqLabelFont, Brushes.DarkGreen, 325, 160);
                gdi.DrawString("Mid", eqLabelFont, Brushes.DarkGreen, 538, 160);
                gdi.DrawString("Treble", eqLabelFont, Brushes.DarkGreen, 715, 160);

                gdi.DrawString("Hz", eqLabelFont, Brushes.DarkGreen, 60, 300);
                gdi.DrawString("dB", eqLabelFont, Brushes.DarkGreen, 60, 500);

                // Compressor knob labels
                gdi.DrawString("Thresh", compLabelFont, Brushes.DarkGreen, 80, CompressorSepY + 150);
                // Each label sits one more CompKnobSpacing to the right. With a spacing of 180,
                // Ratio starts at 272 and Attack at 445. The small constants differ per label.
                gdi.DrawString("Ratio", compLabelFont, Brushes.DarkGreen, 92 + CompKnobSpacing, CompressorSepY + 150);
                gdi.DrawString("Attack", compLabelFont, Brushes.DarkGreen, 85 + CompKnobSpacing * 2, CompressorSepY + 150);
                gdi.DrawString("Release", compLabelFont, Brushes.DarkGreen, 75 + CompKnobSpacing * 3, CompressorSepY + 150);
                gdi.DrawString("Makeup", compLabelFont, Brushes.DarkGreen, 75 + CompKnobSpacing * 4, CompressorSepY + 150);

                sectionPen.Color = Color.LightGray;

                // The high-pass title is split over two lines to fit the narrow right column.
                gdi.DrawString("High-pass", sectionTitleFont, Brushes.DarkBlue, 1040, 40);
                gdi.DrawString("Filter", sectionTitleFont, Brushes.DarkBlue, 1095, 90);

                gdi.DrawLine(sectionPen, RightColumnX, 160, trimRect.Right, 160);

                gdi.DrawRectangle(BorderPen, trimRect);

                // The compressor split is drawn only across the left area, stopping at the column
                // divider.
                gdi.DrawLine(BorderPen, trimRect.Left, CompressorSepY, RightColumnX, CompressorSepY);

                // The divider to the high-pass column is drawn double width with a pen of its own,
                // so the shared BorderPen keeps its width for other partitions.
                using (Pen divider = new Pen(BorderPen.Color, 10))
                    gdi.DrawLine(divider, RightColumnX, trimRect.Top, RightColumnX, trimRect.Bottom);
            }
        }
    }
}
