using System;
using System.Windows;
using log4net;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using VellaLix.Service;

namespace FenmeVex
{
    public partial class App : Application
    {
        private static readonly ILog log = LogManager.GetLogger("App");

        /// <summary>
        /// Starts logging and the core service (which takes the saved server address), takes a launch link from the command line and
        /// shows the login window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();
            log.Info("FenmeVex starts, args: " + string.Join(" ", e.Args));

            GalvelioServiceFactory.getGalvelioService();
            if (e.Args.Length > 0)
            {
                AppService.GetService().OnReceiveLink(e.Args[0]);
            }

            LoginWindow loginWindow = new LoginWindow();
            AppUIState.getIntance().LoginWindow = loginWindow;
            MainWindow = loginWindow;
            loginWindow.Show();
        }

        /// <summary>Runs the action on the UI thread: at once when called there, else queued.</summary>
        public static void RunOnUIThread(Action action)
        {
            if (Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Current.Dispatcher.BeginInvoke(action);
            }
        }
    }
}
