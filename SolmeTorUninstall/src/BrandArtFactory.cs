using System.Windows;
using System.Windows.Media;

namespace SelnoLio
{
    /// <summary>
    /// Generates the flat geometry and brushes for the SolmeTor sparkle family.
    /// Sizes and colours are supplied as parameters.
    /// </summary>
    internal static class BrandArtFactory
    {
        /// <summary>
        /// Four-pointed sparkle centred on the origin, extending
        /// <paramref name="radius"/> units on each axis.
        /// </summary>
        public static Geometry CreateSparkleGeometry(double radius)
        {
            // Control points at 0.19 of the radius pull each edge in toward the centre; a larger
            // factor gives fatter points, and 0.5 or more gives near-straight edges.
            double k = radius * 0.19; // inner corner tuck

            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext c = g.Open())
            {
                // Filled and closed; each segment ends on the next axis tip, clockwise in screen
                // coordinates where y points down.
                c.BeginFigure(new Point(0, -radius), true, true);
                c.QuadraticBezierTo(new Point(k, -k), new Point(radius, 0), true, false);
                c.QuadraticBezierTo(new Point(k, k), new Point(0, radius), true, false);
                c.QuadraticBezierTo(new Point(-k, k), new Point(-radius, 0), true, false);
                c.QuadraticBezierTo(new Point(-k, -k), new Point(0, -radius), true, false);
            }
            // Frozen so the shared geometry can be reused across elements and threads without
            // change notifications.
            g.Freeze();
            return g;
        }

        /// <summary>
        /// Thin four-point glint centred on the origin. Same compass concept
        /// as the sparkle, but with cubic curves pulled tight to the centre.
        /// </summary>
        public static Geometry CreateGlintCrossGeometry(double radius)
        {
            // With both cubic handles at 0.08 of the radius and lying on the axes, the arms stay
            // much thinner than the sparkle's.
            double k = radius * 0.08;

            StreamGeometry g = new StreamGeometry();
            using (StreamGeometryContext c = g.Open())
            {
                c.BeginFigure(new Point(0, -radius), true, true);
                c.BezierTo(new Point(0, -k), new Point(k, 0), new Point(radius, 0), true, false);
                c.BezierTo(new Point(k, 0), new Point(0, k), new Point(0, radius), true, false);
                c.BezierTo(new Point(0, k), new Point(-k, 0), new Point(-radius, 0), true, false);
                c.BezierTo(new Point(-k, 0), new Point(0, -k), new Point(0, -radius), true, false);
            }
            g.Freeze();
            return g;
        }

        /// <summary>
        /// Near-horizontal "da ni" gradient built from the palette's three stops.
        /// </summary>
        public static LinearGradientBrush CreateDaniGradient(ThemePalette p)
        {
            return new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0.2),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(p.DaniStop0, 0.0),
                    new GradientStop(p.DaniStop1, 0.52),
                    new GradientStop(p.DaniStop2, 1.0)
                }
            };
        }

        /// <summary>Diagonal spark gradient built from the palette's spark stops.</summary>
        public static LinearGradientBrush CreateSparkGradient(ThemePalette p)
        {
            return new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 1),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(p.SparkStart, 0.0),
                    new GradientStop(p.SparkMid, 0.50),
                    new GradientStop(p.SparkEnd, 1.0)
                }
            };
        }

        /// <summary>
        /// A soft white highlight band, transparent -> bright -> transparent,
        /// centred at <paramref name="sweepPos"/> along the gradient axis.
        /// </summary>
        public static LinearGradientBrush CreateShimmerMask(double sweepPos, double bandWidth, byte peakAlpha)
        {
            // Stops may fall outside 0 to 1 when sweepPos nears an edge; for example sweepPos 0.1
            // with bandWidth 0.2 gives -0.1, 0.1, 0.3, so part of the band lies off the shape.
            double start = sweepPos - bandWidth;
            double mid = sweepPos;
            double end = sweepPos + bandWidth;
            return new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0.35),
                GradientStops = new GradientStopCollection
                {
                    new GradientStop(Color.FromArgb(0, 255, 255, 255), start),
                    new GradientStop(Color.FromArgb(peakAlpha, 255, 255, 255), mid),
                    new GradientStop(Color.FromArgb(0, 255, 255, 255), end)
                }
            };
        }
    }
}
