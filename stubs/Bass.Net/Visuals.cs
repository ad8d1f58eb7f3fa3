// Plain stand-in for the spectrum drawings of Bass.Net (Un4seen.Bass.Misc.Visuals); see Bass.cs. There is no
// sound to analyse, so each drawing is a blank bitmap of the asked size in the background colour.
using System;
using System.Drawing;

namespace Un4seen.Bass.Misc
{
    /// <summary>
    /// Each spectrum method ignores the channel, the line and peak options and every colour but the
    /// background, and returns a filled bitmap at least 1×1. Bass.Net would draw the channel's
    /// spectrum instead.
    /// </summary>
    public class Visuals
    {
        public int MaxFrequencySpectrum { get; set; }
        public int ScaleFactorSqr { get; set; }

        public Bitmap CreateSpectrumLinePeak(int channel, int width, int height, Color color1, Color color2, Color color3, Color background,
            int linewidth, int peakwidth, int distance, int peakdelay, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Blank(width, height, background);
        }

        public Bitmap CreateSpectrumWave(int channel, int width, int height, Color color1, Color color2, Color background,
            int linewidth, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Blank(width, height, background);
        }

        public Bitmap CreateSpectrum(int channel, int width, int height, Color color1, Color color2, Color background,
            bool linear, bool fullSpectrum, bool highQuality)
        {
            return Blank(width, height, background);
        }

        public Bitmap CreateSpectrumLine(int channel, int width, int height, Color color1, Color color2, Color background,
            int linewidth, int distance, bool linear, bool fullSpectrum, bool highQuality)
        {
            return Blank(width, height, background);
        }

        private static Bitmap Blank(int width, int height, Color background)
        {
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(background);
            }
            return bitmap;
        }
    }
}
