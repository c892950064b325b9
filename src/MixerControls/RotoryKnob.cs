using System;
using System.Drawing;
using System.Drawing.Imaging;
using RWey.Utilities.Extensions;
using System.Collections.Generic;

namespace MixerControls
{
    /// <summary>
    /// Rotory knob and in dial control.  Base class for all rotory controls.
    /// </summary>
    public class RotoryKnob : MixerControl
    {
        public enum eTickStyle
        {
            Dash,
            Triangle,
        };

        /// <summary>
        /// NaN means no angle has been recorded yet for a circular drag. The next move far enough
        /// from the centre starts a new sweep.
        /// </summary>
        private double lastAngle = Double.NaN;
        private PointF[] tickLine = new PointF[3];
        private float outerTickDia = 10.0f;
        private const int DEFAULT_MOUSE_MULTIPLIER = 5;

        /// <summary>
        /// Reset to the default on mouse up. The setter ignores values below 1.
        /// </summary>
        private int mouseMultiplier = DEFAULT_MOUSE_MULTIPLIER;      // adjust control faster if moved further, can dynamically change

        // global graphics resources loaded once for all rotory and in dial controls.
        public static Font ReadoutFont = null;
        public static Brush ReadoutBrush = null;

        public Pen GraticulePen;
        public Pen TickAdjustPen;
        public Pen TickIdlePen;

        // Graticule information; vertices are kept since graticule is always the same.  Also, the start and end points of the angles for normalization is kept. 
        public static bool ShowGraticule = false;
        /// <summary>
        /// The graticule fields are static, so all knobs share one set of tick geometry.
        /// </summary>
        private static ImageAttributes attr = new ImageAttributes();

        private static double minValueAngle;                                // minimum value angle (clockwise) 
        private static double maxValueAngle;                                // maximum value angle (clockwise)

        private static double radius;                                       // radius of graticule
        private static double graticuleArcStartAngle;                       // start angle of graticule Arc
        private static double graticuleArcSweepAngle;                       // sweep angle of graticule Arc

        private struct Line
        {
            public int startX;
            public int startY;
            public int endX;
            public int endY;
            public Line(int startX, int startY, int endX, int endY)
            {
                this.startX = startX;
                this.startY = startY;
                this.endX = endX;
                this.endY = endY;
            }
        }

        private static List<Line> graticuleLines = new List<Line>();
        private double cumulativeAngle = 0.0;

        // kept as a property so that it can be dynamically changed.
        public int MouseMultiplier
        {
            get
            {
                return mouseMultiplier;
            }
            set
            {
                if (value >= 1)
                    mouseMultiplier = value;
            }
        }

        /// <summary>
        /// Angles are given in degrees. The arc runs clockwise from minAngle, through 0, to
        /// maxAngle. For example, min 135 and max 45 give a sweep of 270.
        /// </summary>
        public static void SetGraticuleFactors(double minAngle, double maxAngle, double radius, int ticks)
        {
            minValueAngle = Radians(minAngle);
            maxValueAngle = Radians(maxAngle);
            RotoryKnob.radius = radius;

            graticuleArcStartAngle = minAngle;
            graticuleArcSweepAngle = 360 - graticuleArcStartAngle + maxAngle;

            double angle = Radians(graticuleArcStartAngle);
            // ticks must be at least 2. With 1 tick the step divides by zero, which gives an
            // infinite increment.
            double increment = Radians(graticuleArcSweepAngle / (ticks - 1));

            // Earlier ticks are cleared so that calling this again replaces them.
            graticuleLines.Clear();
            for (int i = 0; i < ticks; i++)
            {
                int startX = (int)(radius * Math.Cos(angle));
                int startY = (int)(radius * Math.Sin(angle));

                // Each tick runs inward from the radius to 7/8 of it. For example, a radius of 40
                // gives ticks from 40 down to 35.
                int endX = (int)(radius / 8 * 7 * Math.Cos(angle));
                int endY = (int)(radius / 8 * 7 * Math.Sin(angle));

                graticuleLines.Add(new Line(startX, startY, endX, endY));
                angle += increment;
            }
        }

        public static void SetGraticuleTicks(int ticks)
        {
            // Rebuilds the ticks with the stored angles and radius, converted back from radians.
            SetGraticuleFactors(Degrees(minValueAngle), Degrees(maxValueAngle), radius, ticks);
        }

        public void SetTick(eTickStyle tickStyle, float innerDiameter, float outerDiameter)
        {
            this.tickStyle = tickStyle;
            // The diameters are scaled by ppi. Since tickValid becomes true here, tick geometry is
            // ready only after this has been called.
            innerTickDia = innerDiameter * MixerControl.ppi;
            outerTickDia = outerDiameter * MixerControl.ppi;
            tickValid = true;

            PrepRenderingFactors();
        }

        eTickStyle tickStyle;
        float innerTickDia;
        bool tickValid = false;

        /// <summary>
        /// Prepare factors.  Called whenever a geometry change occurs, via MouseMove or the control first created.
        /// It takes a lot of calculations to calculate the X,Y posisionts of the tick.  We pre-caculate whenever
        /// possible for optimum performance.
        /// </summary>
        public override void PrepRenderingFactors()
        {
            if (boundary.IsEmpty || !rangeValid || !tickValid)  // dependent upon a boundary rectangle before you can do the other calculations
                return;

            // Maps the value linearly onto the swept arc. For example, with a range of 0 to 100
            // and the value at 50, the angle is minValueAngle plus half of the full sweep.
            double angle = minValueAngle + ((double)internalValue - minValue) / ((double)maxValue - minValue) * (2 * Math.PI - minValueAngle + maxValueAngle);

            // tick line for knob

            tickLine[0].X = (float)(boundary.Center().X + outerTickDia * Math.Cos(angle));
            tickLine[0].Y = (float)(boundary.Center().Y + outerTickDia * Math.Sin(angle));

            switch (tickStyle)
            {
                case eTickStyle.Dash:
                    tickLine[1].X = (float)(boundary.Center().X + innerTickDia * Math.Cos(angle));
                    tickLine[1].Y = (float)(boundary.Center().Y + innerTickDia * Math.Sin(angle));
                    break;

                case eTickStyle.Triangle:
                    // A triangle tick spreads its base 0.15 rad to each side of the pointer angle.
                    tickLine[1].X = (float)(boundary.Center().X + innerTickDia * Math.Cos(angle - 0.15));
                    tickLine[1].Y = (float)(boundary.Center().Y + innerTickDia * Math.Sin(angle - 0.15));
                    tickLine[2].X = (float)(boundary.Center().X + innerTickDia * Math.Cos(angle + 0.15));
                    tickLine[2].Y = (float)(boundary.Center().Y + innerTickDia * Math.Sin(angle + 0.15));
                    break;
            }
        }

        public override void Render(Graphics gdi, Rectangle clipRect)
        {
            if (!boundary.IntersectsWith(clipRect) || !this.Visible)
                return;

            gdi.DrawImage(imageList[0], boundary);
            if (ShowGraticule && GraticulePen != null)
            {
                gdi.DrawArc(GraticulePen, boundary, (float)graticuleArcStartAngle, (float)graticuleArcSweepAngle);

                Point center = boundary.Center();
                foreach (Line line in graticuleLines)
                    gdi.DrawLine(GraticulePen, line.startX + center.X, line.startY + center.Y, line.endX + center.X, line.endY + center.Y);
            }

            // The readout text is centred on the knob. Its measured size is cut to whole pixels
            // before it is halved.
            string szStatus = UserValue;
            SizeF size = gdi.MeasureString(szStatus, ReadoutFont);
            gdi.DrawString(szStatus, ReadoutFont, ReadoutBrush, boundary.Center().X - (int)size.Width / 2, boundary.Center().Y - (int)size.Height / 2);

            switch (tickStyle)
            {
                case eTickStyle.Dash:
                    gdi.DrawLine(adjusting ? TickAdjustPen : TickIdlePen, tickLine[0], tickLine[1]);
                    break;

                case eTickStyle.Triangle:
                    gdi.DrawPolygon(adjusting ? TickAdjustPen : TickIdlePen, tickLine);
                    break;
            }
        }

        /// <summary>
        /// On a mouse move typically redraw the knob.  
        /// Or if a rotory control, clamp and calculate the number of degrees swept across the graticule.
        /// Translate the swept angle into a number within our range by calculating the delta between
        /// the start of the swept angle calculation when the even occured and the min and max values.
        /// Add this to our current working value when the sweept movement be began.
        /// </summary>
        /// <param name="p"></param>
        public override void OnMouseMove(Point p)
        {
            if (!adjusting)
                return;

            switch (AdjustType)
            {
                case ControlAdjustType.Vertical:
                    InternalValue = adjustStartValue + ((adjustStartLocation.Y - p.Y) * mouseMultiplier);
                    break;

                case ControlAdjustType.Horizontal:
                    InternalValue = adjustStartValue + ((p.X - adjustStartLocation.X) * mouseMultiplier);
                    break;

                case ControlAdjustType.Circular:
                    // Circular drag measures the angle around Location. Points within 20 px of it
                    // reset the tracking, because angles close to the centre jump sharply.
                    double dx = (p.X - Location.X);
                    double dy = (p.Y - Location.Y);

                    double angle = Math.Atan2(dy, dx);
                    double dist = Math.Sqrt(dx * dx + dy * dy);

                    if (dist > 20)
                    {
                        if (Double.IsNaN(lastAngle))
                        {
                            lastAngle = angle;
                            cumulativeAngle = 0.0;
                        }

                        double deltaAngle;

                        // These branches handle the wrap where atan2 jumps between +π and -π, so
                        // crossing the left side does not count as almost a full turn.
                        if (lastAngle > (Math.PI / 2.0) && angle < -(Math.PI / 2.0))
                            deltaAngle = (Math.PI - lastAngle) + (angle + Math.PI);
                        else if (lastAngle < -(Math.PI / 2.0) && angle > (Math.PI / 2.0))
                            deltaAngle = angle - Math.PI - (Math.PI + lastAngle);
                        else
                            deltaAngle = (angle - lastAngle);

                        cumulativeAngle += deltaAngle;
                        // The total sweep is clamped between maxValueAngle-minValueAngle and its
                        // negative, so the drag cannot run past the ends of the arc.
                        if (cumulativeAngle > minValueAngle - maxValueAngle)
                            cumulativeAngle = minValueAngle - maxValueAngle;
                        else if (cumulativeAngle < maxValueAngle - minValueAngle)
                            cumulativeAngle = maxValueAngle - minValueAngle;

                        double ret = cumulativeAngle / (minValueAngle - maxValueAngle) * -1;

                        // The swept fraction is scaled by the value range and added to the value
                        // at the start of the drag.
                        InternalValue = adjustStartValue + (int)(ret * (maxValue - minValue));
                        lastAngle = angle;
                    }
                    else
                        lastAngle = Double.NaN;

                    break;
            }
        }

        public override void OnMouseUp(Point p, System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(p, e);
            // A multiplier set during the drag lasts only until the mouse is released, and a
            // circular drag's angles start again with the next drag.
            MouseMultiplier = DEFAULT_MOUSE_MULTIPLIER;
            lastAngle = Double.NaN;
            RenderRequest();
        }

        private static double Radians(double degrees)
        {
            return (degrees * Math.PI / 180.0);
        }

        private static double Degrees(double radians)
        {
            return (radians * 180.0 / Math.PI);
        }
    }

}
