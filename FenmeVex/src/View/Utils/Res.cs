using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// Strings, images and brushes from the application's resources; null for a missing key.
    /// </summary>
    public static class Res
    {
        public static string GetString(string key)
        {
            return Application.Current.TryFindResource(key) as string;
        }

        public static BitmapImage GetBitmapImage(string key)
        {
            return Application.Current.TryFindResource(key) as BitmapImage;
        }

        public static Brush GetBrush(string key)
        {
            return Application.Current.TryFindResource(key) as Brush;
        }

        /// <summary>A brush of a colour written as text, e.g. "#FFFFFF".</summary>
        public static Brush ConvertStringToBrush(string color)
        {
            return (Brush)new BrushConverter().ConvertFromString(color);
        }
    }
}
