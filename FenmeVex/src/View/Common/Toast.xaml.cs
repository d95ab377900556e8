using System;
using System.Windows;
using System.Windows.Threading;

namespace FenmeVex.View.Common
{
    public enum ToastLocation
    {
        Center
    }

    /// <summary>
    /// A short message over a window that closes by itself.
    /// </summary>
    public partial class Toast : Window
    {
        public Toast()
        {
            InitializeComponent();
        }

        /// <summary>A toast over owner, shown by Show() and closed ms milliseconds later.</summary>
        public static Toast CreateToast(Window owner, string msg, ToastLocation location, int ms)
        {
            Toast toast = new Toast();
            toast.Owner = owner;
            toast.HintTb.Text = msg;
            if (location == ToastLocation.Center)
            {
                toast.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                toast.Close();
            };
            toast.Loaded += (s, e) => timer.Start();
            return toast;
        }
    }
}
