/*
 * Plain data for one band of a GradientWindow: its width as a fraction of the window and its left
 * and right colors, both transparent black by default.
 */
using System.Drawing;

namespace RalnoVia.ViewScape.Widgets
{
    public class GradientSpan
    {
        public double      SpanPercent = 1.0; //how big we are compared to the other spans
        public Color       StartColor  = Color.FromArgb(0,0,0,0);
        public Color       EndColor    = Color.FromArgb(0,0,0,0);

        public GradientSpan(){}
        public GradientSpan(double percentage, Color start, Color end)
        {
            SpanPercent = percentage;
            StartColor  = start;
            EndColor    = end;
        }
    }
}
