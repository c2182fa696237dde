using System;
using System.Collections.Generic;
using Android.Content;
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
                ? ResolveUri(view.Context, vehicleType == ModelType.Boat ? Resource.Drawable.ModelImageBoat : Resource.Drawable.ModelImageCar)
                : Android.Net.Uri.Parse(imagePath);
            view.SetImageURI(uri);
            return uri;
        }

        /// <summary>
        /// The model pictures that come with the app, as the image selection offers them.
        /// </summary>
        public static List<Android.Net.Uri> GetResources(Context context)
        {
            return new List<Android.Net.Uri> { ResolveUri(context, Resource.Drawable.ModelImageCar), ResolveUri(context, Resource.Drawable.ModelImageBoat) };
        }

        /// <summary>
        /// The URI of a drawable resource of the app.
        /// </summary>
        public static Android.Net.Uri ResolveUri(Context context, int resourceId)
        {
            return Android.Net.Uri.Parse($"android.resource://{context.PackageName}/{resourceId}");
        }
    }
}
