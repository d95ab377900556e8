using FenmeVex.View.Utils;
using FenmeVex.ViewModel;

namespace FenmeVex.Locator
{
    /// <summary>
    /// The view models of the program's windows.
    /// </summary>
    public class ViewModelLocator
    {
        public static ViewModelLocator Instance { get; } = new ViewModelLocator();

        /// <summary>The view model of the login window (its DataContext).</summary>
        public LoginViewModel LoginVM => AppUIState.getIntance().LoginWindow?.DataContext as LoginViewModel;

        /// <summary>The view model of the meeting in progress; null without one.</summary>
        public CallSessionViewModel CallSessionVM { get; set; }
    }
}
