using System;
using Android.Graphics;
using Android.Widget;
using PritaRen.Core.Models;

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

        /// <summary>
        /// Shows the model's picture, or the vehicle type's default picture when it has none, and
        /// returns the URI shown.
        /// </summary>
        public static Android.Net.Uri SetImageFromUri(this ImageView view, string imagePath, ModelType vehicleType)
        {
            var uri = string.IsNullOrEmpty(imagePath)
                ? Android.Net.Uri.Parse($"android.resource://{view.Context.PackageName}/{(vehicleType == ModelType.Boat ? Resource.Drawable.ModelImageBoat : Resource.Drawable.ModelImageCar)}")
                : Android.Net.Uri.Parse(imagePath);
            view.SetImageURI(uri);
            return uri;
        }
    }
}
