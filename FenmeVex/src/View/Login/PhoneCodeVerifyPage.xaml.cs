using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.Locator;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;

namespace FenmeVex.View.Login
{
    /// <summary>
    /// Second step of a password login: the SMS code sent to the account's phone.
    /// LoginBtnClickedEvent asks the login window to log in with it.
    /// </summary>
    public partial class PhoneCodeVerifyPage : Page
    {
        public event Action LoginBtnClickedEvent;

        public PhoneCodeVerifyPage()
        {
            InitializeComponent();
            DataContext = ViewModelLocator.Instance.LoginVM;
        }

        private void SendCodeTb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LoginViewModel viewModel = ViewModelLocator.Instance.LoginVM;
            if (viewModel.VerifyCodeStatus == VerifyCodeStatus.StartSending || viewModel.HaveSendedVerifyCode)
            {
                return;
            }
            GalvelioServiceFactory.getGalvelioService()?.restAnonymousVerficationCode(viewModel.TwoStepVerifyPhoneWithCountryCode, false);
        }

        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.LoginVM.RealLoginMode = LoginType.TwoStepVerifyVerifyCodeLogin;
            LoginBtnClickedEvent?.Invoke();
        }
    }
}
