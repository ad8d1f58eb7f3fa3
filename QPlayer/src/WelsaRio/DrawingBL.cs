/*
 * Static color and image helpers that find the most frequent color in the current desktop
 * wallpaper, darken or lighten a color by a percentage, and make thumbnails. The file-based
 * thumbnail overload loads the image and defers to the Image overload. That overload may shrink
 * the target size through GetScaledRectangle, then tries the built-in thumbnail and falls back to
 * a manual redraw.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;

namespace WelsaRio
{
    public class DrawingBL
    {
        public static Color GetMainColorFromCurrentWallpaper()
        {
            // The wallpaper path comes from HKCU Control Panel\Desktop; a missing or empty value
            // fails the File.Exists check and yields blue.
            RegistryKey rkCurrentUser = Registry.CurrentUser;
            RegistryKey rkControlPanel = rkCurrentUser.OpenSubKey("Control Panel");
            RegistryKey rkDesktop = rkControlPanel.OpenSubKey("Desktop");

            string sWallpaper = Convert.ToString(rkDesktop.GetValue("Wallpaper"));
            rkDesktop.Close();
            rkControlPanel.Close();
            if (!File.Exists(sWallpaper))
            {
                return Color.Blue;//Default
            }

            Bitmap bitmapWallpaper = new Bitmap(sWallpaper);
            Dictionary<int, int> bitmapColors = new Dictionary<int, int>();
            // Samples every third pixel in each direction and counts each exact ARGB value.
            for (int i = 0; i < bitmapWallpaper.Height - 2; i += 3)
            {
                for (int j = 0; j < bitmapWallpaper.Width - 2; j += 3)
                {
                    int color = bitmapWallpaper.GetPixel(j, i).ToArgb();

                    if (bitmapColors.ContainsKey(color))
                    {
                        bitmapColors[color]++;
                    }
                    else
                    {
                        bitmapColors[color] = 1;
                    }
                }
            }
            bitmapWallpaper.Dispose();
            int topcount = 0;
            int topcountcolor = 0;
            foreach (int key in bitmapColors.Keys)
            {
                // Strict > keeps the first color enumerated on ties; an image under 3 pixels in
                // either direction leaves the map empty and returns FromArgb(0).
                if (bitmapColors[key] > topcount)
                {
                    topcount = bitmapColors[key];
                    topcountcolor = key;
                }
            }

            return Color.FromArgb(topcountcolor);
        }
        public static Color DarkenColor(Color colorIn, int percent)
        {
            // Limiting percent to 0..100 keeps each channel within 0..255, so FromArgb does not
            // throw.
            if (percent < 0 || percent > 100)
                throw new ArgumentOutOfRangeException("percent");

            int a = 255; //opaque
            // Removes percent of each channel, e.g. R 200 at 25% gives 200 - 50 = 150; alpha is
            // always reset to opaque.
            int r = colorIn.R - (int)(colorIn.R / 100f * percent);
            int g = colorIn.G - (int)(colorIn.G / 100f * percent);
            int b = colorIn.B - (int)(colorIn.B / 100f * percent);

            return Color.FromArgb(a, r, g, b);
        }

        public static Color LightenColor(Color colorIn, int percent)
        {
            if (percent < 0 || percent > 100)
                throw new ArgumentOutOfRangeException("percent");

            int a = 255; //opaque
            // Moves each channel toward 255 by percent of the remaining gap, e.g. R 100 at 50%
            // gives 100 + 77.5, truncated to 177.
            int r = (int)(colorIn.R + (255 - colorIn.R) / 100f * percent);
            int g = (int)(colorIn.G + (255 - colorIn.G) / 100f * percent);
            int b = (int)(colorIn.B + (255 - colorIn.B) / 100f * percent);

            return Color.FromArgb(a, r, g, b);
        }

        public static Bitmap GetThumbnailImage(string imageFilename, int w, int h, bool remainAspectRatio)
        {
            if (!File.Exists(imageFilename))
            {
                return null;
            }

            try
            {
                // Reading the bytes into a MemoryStream means the image does not hold the file
                // open. Any load or thumbnail failure returns null, as does a missing file.
                using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(imageFilename))))
                {
                    return GetThumbnailImage(img, w, h, remainAspectRatio);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Bitmap GetThumbnailImage(Image img, int w, int h, bool remainAspectRatio)
        {
            if (remainAspectRatio)
            {
                // Only the scaled size is used; the centering offsets are dropped.
                Rectangle scaledRectangle = GetScaledRectangle(img, new Rectangle(0, 0, w, h));
                w = scaledRectangle.Width;
                h = scaledRectangle.Height;
            }

            try
            {
                Bitmap bmp = (Bitmap)img.GetThumbnailImage(w, h, null, IntPtr.Zero);
                if (bmp != null)
                {
                    return bmp;
                }
            }
            catch (Exception)//Some images (like .gif's) dont support thumbnail extraction, so we need to do it on our own...
            {
            }
            try
            {
                // The fallback draws the whole image stretched into a new w by h bitmap.
                Bitmap bmp = new Bitmap(w, h);
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, w, h);
                    graphics.DrawImage(img, rect);
                }

                return bmp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Rectangle GetScaledRectangle(Image img, Rectangle thumbRect)
        {
            // An image smaller than the box in both directions keeps its own size and is centered,
            // never enlarged, e.g. 50x40 in 100x100 gives (25, 30, 50, 40).
            if (img.Width < thumbRect.Width && img.Height < thumbRect.Height)
            {
                return new Rectangle(thumbRect.X + (thumbRect.Width - img.Width) / 2, thumbRect.Y + (thumbRect.Height - img.Height) / 2, img.Width, img.Height);
            }

            int origWidth = img.Width;
            int origHeight = img.Height;

            float perc = 0;
            float percWidth = 0;
            float percHeight = 0;

            //Calculate the percentage between the original width and the wanted width
            percWidth = ((float)thumbRect.Width / (float)origWidth);

            //Calculate the percentage difference between the original height and the wanted height
            percHeight = ((float)thumbRect.Height / (float)origHeight);

            //If the percentage decrease in height is larger than the percentage decrease in width
            if (percHeight < percWidth)
            {
                perc = percHeight; //Then we will take the height percentage to use
            }
            else
            {
                perc = percWidth; //Otherwise we will take the width percentage to use
            }


            // Taking the smaller ratio makes both sides fit, e.g. 400x200 into 100x100 gives
            // ratios 0.25 and 0.5, so the result is 100x50.
            int newWidth = (int)(origWidth * perc);
            int newHeight = (int)(origHeight * perc);

            // Truncation can give 0 for a very thin image, so each side is clamped to at least 1.
            if (newWidth.Equals(0))
            {
                newWidth = 1;
            }

            if (newHeight.Equals(0))
            {
                newHeight = 1;
            }

            Rectangle retRect = new Rectangle(thumbRect.X, thumbRect.Y, newWidth, newHeight);

            //Fix small offsets
            if (retRect.Height < thumbRect.Height)
            {
                // Centers the shorter side, e.g. the 100x50 result gets Y moved down by 25.
                retRect.Y = retRect.Y + Convert.ToInt32(((float)thumbRect.Height - (float)retRect.Height) / 2);
            }

            if (retRect.Width < thumbRect.Width)
            {
                retRect.X = retRect.X + Convert.ToInt32(((float)thumbRect.Width - (float)retRect.Width) / 2);
            }


            return retRect;
        }
    }
}
