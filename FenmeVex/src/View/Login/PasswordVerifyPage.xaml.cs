using System;
using System.Windows;
using System.Windows.Controls;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;

namespace FenmeVex.View.Login
{
    /// <summary>
    /// Second step of a verification-code login: the account's password.
    /// LoginBtnClickedEvent asks the login window to log in with it.
    /// </summary>
    public partial class PasswordVerifyPage : Page
    {
        public event Action LoginBtnClickedEvent;

        public PasswordVerifyPage()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.LoginVM;
        }

        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            LoginViewModel viewModel = ViewModelLocator.Instance.LoginVM;
            viewModel.TwoStepVerifyPassword = PasswordPb.Password;
            AccountService.GetService().LoginSecurePwd = PasswordPb.SecurePassword;
            viewModel.RealLoginMode = LoginType.TwoStepVerifyPasswordLogin;
            LoginBtnClickedEvent?.Invoke();
        }
    }
}
