using System.Linq;
using System.Windows;

namespace FenmeVex.View.Utils
{
    public static class WindowHelper
    {
        /// <summary>The first open window of type T, or null.</summary>
        public static T FindWindow<T>() where T : Window
        {
            return Application.Current.Windows.OfType<T>().FirstOrDefault();
        }

        public static Window GetCallSessionWindow()
        {
            return FindWindow<CallSessionWindow>();
        }

        public static Window GetLoginWindow()
        {
            return FindWindow<LoginWindow>();
        }
    }
}
