using System;
using Android.Graphics;

namespace PritaRen.UI.Common
{
    /// <summary>
    /// Image helpers for the model pictures.
    /// </summary>
    public static class ImageHelpers
    {
        /// <summary>
        /// Scales the image so that its longer side is maxSize, keeping its proportions.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap image, int maxSize, bool filter)
        {
            float ratio = Math.Min((float)maxSize / Math.Max(image.Width, 1), (float)maxSize / Math.Max(image.Height, 1));
            int width = Math.Max((int)Math.Round(image.Width * ratio), 1);
            int height = Math.Max((int)Math.Round(image.Height * ratio), 1);
            return Bitmap.CreateScaledBitmap(image, width, height, filter);
        }
    }
}
