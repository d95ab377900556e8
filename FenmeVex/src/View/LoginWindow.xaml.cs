/*
 * Drives a WPF login window that switches among panels for account and password login, SMS-code
 * login, QR-code scan login, anonymous meeting join, registration, forgotten password,
 * enterprise-domain SSO and two-step verification. Each flow works by collapsing some named grids
 * and showing others, while the LoginViewModel set as DataContext holds the entered data and the
 * current RealLoginMode. Service calls start logins or code requests, and their results come back
 * through the public on…Result methods, which read RealLoginMode to decide which panel or dialog
 * comes next. AccountService, CallService and AppUIState singletons carry state shared with the
 * rest of the application, such as the anonymous flags and mute choices. A static DispatcherTimer
 * marks the QR code stale, and a small step machine handles back-navigation through the SSO
 * panels.
 */
#region

using System;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;
using MS.WindowsAPICodePack.Internal;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.Common;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils.ShellHelpers;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service.GalvelioService.GalvelioEvent;
using VellaLix.Service.GalvelioService.GalvelioEvent.SDKEvent;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using UICommons.Base;
using VellaLix.Service;
using VellaLix.Service.GalvelioService.Enhancement;
using VellaLix.Module;
using FenmeVex.View.Login;
using VellaLix.Service.Types;
using FenmeVex.View.Utils;
using System.Windows.Navigation;

#endregion





namespace FenmeVex.View
{
	public partial class LoginWindow : OWindow, ILoginView
	{
		/// <summary>
		/// When true, the anonymous join skips phone verification; it is set by a triple
		/// right-click and cleared again when the join runs or when the anonymous panel becomes
		/// hidden.
		/// </summary>
		public bool JumpOverVerify { get; set; } = false;
		/// <summary>
		/// Set while the reset-password dialog is open and cleared when that dialog reports action
		/// 0; read through IsResetPwdWindowShow.
		/// </summary>
		private bool mIsResetPwdWindowShow = false;

		private string preDisplayNameTB_Text = string.Empty;

		private string pretbRegisterName_text = string.Empty;
		private string preAnnoDisplayNameTB_text = string.Empty;

		private static readonly ILog log = LogManager.GetLogger("LoginWindow");

		private string RegisterWebsiteLorlelia = "http://new.portal.example/home/register.html";
		private string FindpswWebsiteLorlelia = "http://c.portal.example/findpwd.html";
		private string ServiceAgreementLorlelia = "http://www.portal.example/videoagreement.html";
		/// <summary>
		/// Written into the AppUserModel ID property of the Start menu shortcut that
		/// InstallShortcut creates.
		/// </summary>
		private string APP_ID = "www.vendor.example";

		/// <summary>
		/// Looked up again on every window move so its position can be refreshed; it stays null if
		/// no element named "Popup" exists.
		/// </summary>
		private Popup myPopup;
		private NameValueCollection nvc;
		/// <summary>
		/// Kept so a successful password change in onRestChangedPasswordResult can close the dialog
		/// if it is still open.
		/// </summary>
		private ResetPasswordWindow mResetPasswordWindow;

		/// <summary>
		/// Holds the current 4-letter picture captcha; it is replaced after each login result and
		/// each click on the image, so a code is checked only against the latest image.
		/// </summary>
		ValidCode mValidCode;

		#region  扫码登录
		/// <summary>
		/// Static, so one timer is shared by every LoginWindow instance; it is created lazily by
		/// CheckQRcodeInfo and stopped when switching to account mode.
		/// </summary>
		private static DispatcherTimer timer;
		#endregion



		/// <summary>
		/// The view model is created before any branding, because several customization branches
		/// read logos from it through DataContext.
		/// </summary>
		public LoginWindow()
		{
			InitializeComponent();
			this.DataContext = new LoginViewModel(this);
			Loaded += OnLoaded;
			tbTitle.Text = "";
			// Branding is chosen by CustomerizedKey. "torrera" keeps the default layout, and
			// unknown keys change nothing.
			if (!VersionUtil.CustomerizedKey.Equals("torrera"))
			{
				if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
				{
					Title = (string)System.Windows.Application.Current.FindResource("CUSTOM_YSX_TITLE");
					grid_qrcodeLogin.Visibility = Visibility.Collapsed;
					gridMain.Visibility = Visibility.Visible;
				}
				else if (VersionUtil.CustomerizedKey.Equals("lorlelia"))
				{
					Title = (string)FindResource("CUSTOM_LORLELIA_TITLE");
					grid_qrcodeLogin.Visibility = Visibility.Collapsed;
					gridMain.Visibility = Visibility.Visible;
					tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_LORLELIA_PROTOCOL");
				}
				else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
				{
					Title = (string)FindResource("CUSTOM_VALSAZA_TITLE");
					ServiceAgreementSP.Visibility = Visibility.Hidden;
					grid_qrcodeLogin.Visibility = Visibility.Visible;
					gridMain.Visibility = Visibility.Collapsed;
					RegisterTextBlock.Visibility = Visibility.Collapsed;
					Img_splash_logo.Source = ((LoginViewModel)this.DataContext).LoginLogo;
					tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_VALSAZA_PROTOCOL");
				}
				else if (VersionUtil.CustomerizedKey.Equals("mitaro"))
				{
					Title = (string)FindResource("CUSTOM_MITARO_TITLE");
					grid_qrcodeLogin.Visibility = Visibility.Collapsed;
					gridMain.Visibility = Visibility.Visible;
					tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_MITARO_PROTOCOL");
				}
				else if (VersionUtil.CustomerizedKey.Equals("synoto"))
				{
					Title = (string)FindResource("CUSTOM_FENROBEX_TITILE");
					grid_qrcodeLogin.Visibility = Visibility.Visible;
					gridMain.Visibility = Visibility.Collapsed;
					Img_splash_logo.Source = System.Windows.Application.Current.FindResource("imgRYTLinkLogoBig") as System.Windows.Media.Imaging.BitmapImage;
					tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_FENROBEX_PROTOCOL");
				}
				else if (VersionUtil.CustomerizedKey.Equals("renledex"))
				{
					Title = (string)FindResource("custom_MeltaToOnline_titile");
					Img_splash_logo.Source = ((LoginViewModel)this.DataContext).SplashBusinessLogo;
				}
				else if (VersionUtil.CustomerizedKey.Equals("Welratix"))
				{
					Title = (string)FindResource("custom_WelraTix_hlj_titile");
					Img_splash_logo.Source = ((LoginViewModel)this.DataContext).SplashBusinessLogo;
				}
				else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
				{
					Title = (string)FindResource("custom_melmerix");
					Img_splash_logo.Source = ((LoginViewModel)this.DataContext).SplashBusinessLogo;
				}
				else if (VersionUtil.CustomerizedKey.Equals("ouc"))
				{
					Title = (string)FindResource("custom_ouc");
					Img_splash_logo.Source = ((LoginViewModel)this.DataContext).SplashBusinessLogo;
				}
			}
			// Password-enhancement mode shows the captcha row and the password-rule hints; the
			// button margin shrinks to 10 to make room for the extra row.
			if(VersionUtil.PasswordEnhancementMode)
			{
				ValidCodeGrid.Visibility = Visibility.Visible;
				NormalLoginButton.Margin = new Thickness(0, 10, 0, 0);
				tbRegisterPasswordEnhansmentHint.Visibility = Visibility.Visible;
				tbResetPasswordEnhansmentHint.Visibility = Visibility.Visible;
			}
			// A captcha image is built even when its grid stays hidden, so mValidCode is never
			// null when NormalAccountPasswordLogin reads CheckCode.
			mValidCode = new ValidCode(4, ValidCode.CodeType.Alphas);
			ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());

		}

		/// <summary>
		/// Runs once, when the window is first loaded: it disables the input method on the
		/// user-name box, picks the anonymous or auto-login path, selects the initial page and then
		/// fetches the display-name character set in the background.
		/// </summary>
		protected void OnLoaded(object sender, RoutedEventArgs e)
		{
			log.Info($"loginWindow loaded...isPrivacing,{AppUIState.isPrivacing}");
			ControlTemplate ctp = comboUserHistory.Template;
			// The editable text box is part of the ComboBox template, so it can only be found
			// after the template is applied; turning off the input method makes the user-name
			// field take raw keyboard input.
			TextBox tb = (TextBox)ctp.FindName("PART_EditableTextBox", comboUserHistory);
			if (tb != null)
			{
				tb.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
			}
			if (AccountService.GetService().AnonymousLogin)
			{
				ToAnonymousLoginFirstStep();

				cbMicControl.IsChecked = CallService.GetService().InCallMicMute;
				cbCameraControl.IsChecked = CallService.GetService().InCallVideoMute;
				if (!AppUIState.isPrivacing)
				{
					// AnonymousCallNotify starts the join itself and returns true on every path,
					// so the inner AnonymousCall_Click is not reached and the join starts once,
					// from inside AnonymousCallNotify.
					if (CallService.GetService().StraightJoinAnonMeeting && !AnonymousCallNotify())
					{
						AnonymousCall_Click(null, null);
					}
				}

			}
			// Add-in launches and scheme-call launches log in automatically, but not while the
			// privacy prompt is up, so nothing is submitted before the user accepts it.
			if ((AppUIState.getIntance().IsOutlookAddin || AccountService.GetService().IsSchemeCallAutoLogin) && !AppUIState.isPrivacing)
			{
				NormalLogin_Click(null, null);
			}
			if (VersionUtil.IsPrivateCloudVersion())
			{
				RegisterTextBlock.Visibility = Visibility.Collapsed;
			}
			InitLoginPage();
			LocationChanged += LoginWindow_LocationChanged;
			string keytype = "displayNameSupportCharacters";
			// The request runs on the task pool and its result is observed on the dispatcher, so
			// the AppUIState value is written on the UI thread; on any other result code the
			// previous character set stays in place.
			GalvelioServiceFactory.getGalvelioService().InitAPI().GetDefaultServerConfig(keytype)
				.SubscribeOn(System.Reactive.Concurrency.TaskPoolScheduler.Default)
				.ObserveOn(System.Reactive.Concurrency.DispatcherScheduler.Current)
				.XySubscribe(result =>
				{
					if (result.Code == RestAPIResults.E_OK && result?.Data?.displayNameSupportCharacters != null)
					{
						AppUIState.getIntance().DisplayNameSupportCharacters = result.Data.displayNameSupportCharacters;
					}
				});
			ViewModelLocator.Instance.LoginVM.UpdateLanguage();
		}

		/// <summary>
		/// Called from OnLoaded, Show and a successful login result. A saved scan-mode config
		/// starts the QR timer and shows the QR panel; otherwise account login is shown, unless a
		/// third-party auth is in progress, in which case the panels are left as they are.
		/// </summary>
		private void InitLoginPage()
		{
			var qrCodeConfig = ((LoginViewModel)DataContext).QRscanloginConfig;
			if (qrCodeConfig != null && qrCodeConfig.isScanLoginMode)
			{
				CheckQRcodeInfo();
				ScanQRCodeLoginInit();
			}
			else if (!AccountService.GetService().IsThirdAuth)
			{
				AccountloginInit(false);
			}
		}



		/// <summary>
		/// A Popup does not follow its owner window when the window moves. Changing
		/// HorizontalOffset and setting it back makes WPF compute the popup's position again, so
		/// the drop-down stays attached to the window.
		/// </summary>
		private void LoginWindow_LocationChanged(object sender, EventArgs e)
		{
			myPopup = AppUtils.FindChild<Popup>(this, "Popup").FirstOrDefault();
			Window window = Window.GetWindow(comboUserHistory);
			if (window != null)
				{
					if (myPopup != null)
					{
						var offset = myPopup.HorizontalOffset;
						myPopup.HorizontalOffset = offset + 1;
						myPopup.HorizontalOffset = offset;
					}
				}
		}

		/// <summary>
		/// Returns true only when a new shortcut was written; an existing file at the roaming Start
		/// menu path is left as it is and false is returned.
		/// </summary>
		private bool TryCreateShortcut()
		{
			String shortcutPath =
				  Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
				  "\\Microsoft\\Windows\\Start Menu\\Programs\\TORRERA.lnk";
			if (!File.Exists(shortcutPath))
			{
				InstallShortcut(shortcutPath);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the link through the shell's COM interfaces: it points the link at the running
		/// executable, stores APP_ID as the AppUserModel ID in the link's property store, commits
		/// that store and then saves the link to disk. Every HRESULT is passed to
		/// ErrorHelper.VerifySucceeded.
		/// </summary>
		private void InstallShortcut(String shortcutPath)
		{
			// Find the path to the current executable
			String exePath = Process.GetCurrentProcess().MainModule.FileName;
			IShellLinkW newShortcut = (IShellLinkW)new CShellLink();

			// Create a shortcut to the exe
			ErrorHelper.VerifySucceeded(newShortcut.SetPath(exePath));
			ErrorHelper.VerifySucceeded(newShortcut.SetArguments(""));

			// Open the shortcut property store, set the AppUserModelId property
			IPropertyStore newShortcutProperties = (IPropertyStore)newShortcut;

			using (PropVariant appId = new PropVariant(APP_ID))
			{
				PropertyKey appUserModelIdKey = SystemProperties.System.AppUserModel.ID;
				ErrorHelper.VerifySucceeded(newShortcutProperties.SetValue(ref appUserModelIdKey, appId));
				ErrorHelper.VerifySucceeded(newShortcutProperties.Commit());
			}

			// Commit the shortcut to disk
			IPersistFile newShortcutSave = (IPersistFile)newShortcut;

			ErrorHelper.VerifySucceeded(newShortcutSave.Save(shortcutPath, true));
		}


		/// <summary>
		/// Ignored when AppUtils.s_IsPub is set; otherwise the URL is handed to
		/// AppUIState.SchemeCall with fixed flags false and true.
		/// </summary>
		public void unLoginAnonymousCall(string url)
		{
			log.Info("unLoginAnonymousCall called with Parameters:" + url);
			if (AppUtils.s_IsPub)
			{
				return;
			}
			AppUIState.getIntance().SchemeCall(url, false, true);
		}

		/// <summary>
		/// Does nothing unless an anonymous meeting code is present. It clears the pending
		/// auto-login action so it cannot run after this join, then shows the main grid and reloads
		/// the saved mute choices before AnonymousCallNotify fills in the fields and joins.
		/// </summary>
		public void StartAnonymousCall_Click()
		{
			AppUIState.getIntance().mActionAutoLogin = null;
			log.Debug("StartAnonymousCall_Click :" + AccountService.GetService().AnonymousCodeStr);
			if (AccountService.GetService().AnonymousCodeStr != null && AccountService.GetService().AnonymousCodeStr.Length > 0)
			{
				ControlTemplate ctp = comboUserHistory.Template;
				TextBox tb = (TextBox)ctp.FindName("PART_EditableTextBox", comboUserHistory);
				if (tb != null)
				{
					tb.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
				}

				if (AccountService.GetService().AnonymousLogin)
				{
					grid_qrcodeLogin.Visibility = Visibility.Collapsed;
					gridMain.Visibility = Visibility.Visible;
					cbMicControl.IsChecked = CallService.GetService().InCallMicMute;
					cbCameraControl.IsChecked = CallService.GetService().InCallVideoMute;
					AnonymousCallNotify();
				}
			}
		}

		/// <summary>
		/// Hides Window.Show so every re-show resets the page state first. The menu and minimize
		/// buttons are hidden while PageFrame shows a two-step verification page, and a CMR that
		/// does not support anonymous calls sends the user straight into phone verification.
		/// </summary>
		public new void Show()
		{
			Visibility = Visibility.Visible;
			MoreMenuSp.Visibility = PageFrame.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
			BtnMainMin1.Visibility = PageFrame.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
			log.Debug("Show Login window");

			InitLoginPage();
			if (AccountService.GetService().AnonymousLogin)
			{
				log.Debug($"Show Login window,AccountService.GetService().AnonymousLogin:{AccountService.GetService().AnonymousLogin}");
				ToAnonymousLoginFirstStep();
			}

			log.Info($"IsCmrNotSupportAnonymousCall:{AccountService.GetService().IsCmrNotSupportAnonymousCall}");

			if (AccountService.GetService().IsCmrNotSupportAnonymousCall)
			{
				JumpOverVerify = false;
				AnonymousPhoneCalll_Click(null, null);
			}
			ViewModelLocator.Instance.LoginVM.UpdateLanguage();
			base.Show();
		}

		// handle login web result
		public void onLoginResult(RestAPIResults err = RestAPIResults.E_OK)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (err == RestAPIResults.E_OK)
			{
				InitLoginPage();
			}
			else if (err == RestAPIResults.E_VERIFYCODE_ERROR)
			{
				// A wrong code during account code login leads to the register-and-login info
				// panel; during anonymous code login the view model's RegisterAndLoginDone command
				// runs, if it can.
				if (viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
				{
					ToSetRegisterAndLoginInfo();
				}
				else if (viewModel.RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
				{
					if (viewModel.RegisterAndLoginDone.CanExecute(null))
						viewModel.RegisterAndLoginDone.Execute(null);
				}
			}
			else if (err == RestAPIResults.E_TWOSTEP_VERIFY_CODE)
			{
				if(viewModel.RealLoginMode == LoginType.AccountPasswordLogin)
				{
					//密码登录-二步认证
					viewModel.TwoStepVerifyLoginAccount = viewModel.UserName;
					ToTwoStepPhoneCodeVerifyPage();
				}
				else if (viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
				{
					//验证码登录-二步认证
					viewModel.TwoStepVerifyPhone = viewModel.AnonymousPhone;
					viewModel.TwoStepVerifyCountryCode = viewModel.SelectCountryCode;
					ToTwoStepPasswordVerifyPage();
				}
				else
				{
					log.Info($"onLoginResult, current RealLoginMode:{viewModel.RealLoginMode}, error:{err}");
				}
			}
			else if (err == RestAPIResults.E_PWD_POLICY_ERROR || err == RestAPIResults.E_CHARACTER_ILLEGAL || err == RestAPIResults.E_LOGIN_INITPWD_ERROR || err == RestAPIResults.E_LOGIN_PWD_EXPIRED || err == RestAPIResults.E_PASSWORD_ERROR)
			{
				string uname = string.Empty;
				// The account name depends on which field the user typed into: the user name for
				// password logins, or the phone with country code for code logins. In any other
				// mode uname stays empty and no config request is sent.
				if(viewModel.RealLoginMode == LoginType.AccountPasswordLogin || viewModel.RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
				{
					uname = viewModel.UserName;
				}

				if(viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin || viewModel.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
				{
					uname = viewModel.AnonymousPhoneWithCountryCode;
				}

				if(!string.IsNullOrEmpty(uname))
				{
					// EnhancePwdConfigSource records why the config is fetched, so its handler can
					// show the matching reset reason; E_PASSWORD_ERROR sends the request without
					// changing the source.
					if(err == RestAPIResults.E_PWD_POLICY_ERROR || err == RestAPIResults.E_CHARACTER_ILLEGAL)
					{
						AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordPolicy;
					}

					if(err == RestAPIResults.E_LOGIN_INITPWD_ERROR)
					{
						AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.InitPassword;
					}

					if(err == RestAPIResults.E_LOGIN_PWD_EXPIRED)
					{
						AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordExpired;
					}

					GalvelioServiceFactory.getGalvelioService()?.restEnhancePasswordConfig(uname);
				}
			}
			else if (RestAPIResults.E_SERVER_CONFIG == err)
			{
				ShowToast(Res.GetString("LoginErrorRestricted"));
			}
			ValidCodeImage_MouseLeftButtonUp(null, null);
		}

		public void ShowToast(string msg)
		{
			// The toast is centered on this window and stays for 3000 ms, on the error-hint
			// background with white text.
			Toast toast = Toast.CreateToast(this, msg, ToastLocation.Center, 3000);
			toast.RootBorder.Background = Res.GetBrush("errorHintBg");
			toast.HintTb.Foreground = Res.ConvertStringToBrush("#FFFFFF");
			toast.Show();
		}

		/// <summary>
		/// Also called directly with null arguments after every login result and failed captcha
		/// check; each call makes a new 4-letter alphabetic code and image.
		/// </summary>
		private void ValidCodeImage_MouseLeftButtonUp(object sender, EventArgs e)
		{
			mValidCode = new ValidCode(4, ValidCode.CodeType.Alphas);
			ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
		}

		/// <summary>
		/// Reads the anonymous join link stored in AccountService, picks out its addr, code and
		/// displayName parameters, switches to the anonymous panel and starts the join. When the
		/// link has no displayName, whatever is already in DisplayNameTB is used.
		/// </summary>
		public bool AnonymousCallNotify()
		{
			log.Info("---jdoe---: AnonymousCallNotify");

			string serveraddr = StringHandle.AnalysisCommon(AccountService.GetService().AnonymousFulllStr, "addr=");
			if (StringHelper.IsBase64Encode(serveraddr))
			{
				// The addr parameter holds Base64 of UTF-8 text; one that is not is ignored. The
				// decoded string is saved as the server address before any login is attempted.
				var bytes = System.Convert.FromBase64String(serveraddr);
				var utf8 = new UTF8Encoding(false);
				var serverip = utf8.GetString(bytes);
				DatabaseService.GetService().AddressInfo.mServerAddress = serverip;
				DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
			}
			// Without a code= parameter, the meeting number already in CallNumberTB is kept.
			if (AccountService.GetService().AnonymousFulllStr.IndexOf("code=") > -1)
			{
				var code = StringHandle.AnalysisCommon(AccountService.GetService().AnonymousFulllStr, "code=");
				CallNumberTB.Text = code;
			}
			((LoginViewModel)DataContext).AnonymousNumber = CallNumberTB.Text;
			((LoginViewModel)DataContext).AnonymousName = DisplayNameTB.Text;

			gridAnonymousConference.Visibility = Visibility.Visible;
			gridMain.Visibility = Visibility.Collapsed;
			gridNormalLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;

			// The view model values were copied from the text boxes above, so if decoding throws,
			// the logged exception leaves the typed name in place rather than a partly decoded
			// one.
			var displayname = StringHandle.AnalysisCommon(AccountService.GetService().AnonymousFulllStr, "displayName=");
			if (displayname != null && displayname.Length > 0)
			{
				try
				{
					//后台传过来的字符串可能是base64编码的也可能是urlencode编码的
					if (StringHelper.IsBase64Encode(displayname))
					{
						((LoginViewModel)DataContext).AnonymousName = AppUtils.Base64ToString(displayname);
					}
					else if (AppUtils.IsUrlEncode(displayname))
					{
						((LoginViewModel)DataContext).AnonymousName = AppUtils.UrlDecode2String(displayname);
					}
					else
					{
						((LoginViewModel)DataContext).AnonymousName = displayname;
					}

					log.Info("AnonymousCallNotify name: " + displayname + ", base64:" + DisplayNameTB.Text + "===");
				}
				catch (Exception ex)
				{
					log.Info("AnonymousCallNotify exception: " + ex.ToString());
				}
			}

			// The decoded name is written back to the text box, because AnonymousCall_Click reads
			// its inputs from the text boxes and not from the view model.
			DisplayNameTB.Text = ((LoginViewModel)DataContext).AnonymousName;
			AnonymousCall_Click(null, null);
			return true;
		}

		/// <summary>
		/// Sets up the links and server-address row for the current server and edition, then loads
		/// the saved enterprise domain. With s_IsPub false, the server address row is shown and
		/// both links are hidden whatever the host check decided.
		/// </summary>
		public void InitLoginWindow()
		{
			var viewModel = this.DataContext as LoginViewModel;
			viewModel.PrivateServerAddress = DatabaseService.GetService().AddressInfo.mServerAddress;

			// Register and forgot-password links appear only on the business host and not for the
			// "mitaro" and "valsaza" keys. The s_IsPub branch below can override this.
			if (ServerManager.GetManager().GetBusinessHost().Equals(DatabaseService.GetService().AddressInfo) && !VersionUtil.CustomerizedKey.Equals("mitaro") && !VersionUtil.CustomerizedKey.Equals("valsaza"))
			{
				tbForgetPassword.Visibility = Visibility.Visible;
				RegisterTextBlock.Visibility = Visibility.Visible;
			}
			else
			{
				tbForgetPassword.Visibility = Visibility.Collapsed;
				RegisterTextBlock.Visibility = Visibility.Collapsed;
			}

			if (!AppUtils.s_IsPub)
			{
				viewModel.IsLoginBottomServerAddressShow = true;
				NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
				tbForgetPassword.Visibility = Visibility.Collapsed;
				RegisterTextBlock.Visibility = Visibility.Collapsed;
			}
			else
			{
				if (VersionUtil.CustomerizedKey.Equals("valsaza"))
				{
					viewModel.IsLoginBottomServerAddressShow = false;
					NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
					tbForgetPassword.Visibility = Visibility.Collapsed;
					RegisterTextBlock.Visibility = Visibility.Collapsed;
				
				}
				else
				{
					tbForgetPassword.Visibility = Visibility.Visible;
					RegisterTextBlock.Visibility = Visibility.Visible;
					viewModel.IsLoginBottomServerAddressShow = false;
				}
			}

			//企业域名
			DBEnterpriseDomain dbEnterpriseDomain = GalvelioServiceFactory.getGalvelioService()?.getEnterpriseDomain();
			if (dbEnterpriseDomain != null)
			{
				viewModel.EnterpriseDomain = dbEnterpriseDomain.Domain;
				viewModel.RemeberDomain = dbEnterpriseDomain.RememberDomain;
			}
		}

		/// <summary>
		/// Before the window hides, it saves the login history, the enterprise domain and the QR
		/// scan-mode config, so the next start sees the same choices.
		/// </summary>
		void Window_Closed(object sender, EventArgs e)
		{
			((LoginViewModel)this.DataContext).SaveDBLoginUserInfo();
			((LoginViewModel)this.DataContext).SaveEnterpriseDomain();
			DatabaseService.GetService().UpdateQRCodeConfig(((LoginViewModel)this.DataContext).QRscanloginConfig);
			this.ShowInTaskbar = false;
			this.Visibility = Visibility.Hidden;
		}

		private void TitleBar_MouseMove(object sender, MouseEventArgs e)
		{
			// Dragging starts only while the left button is held and the pointer's Y, taken
			// relative to the element under the pointer, is less than Top plus 80.
			if (e.LeftButton == MouseButtonState.Pressed && e.GetPosition(e.OriginalSource as FrameworkElement).Y < Top + 80)
			{
				this.DragMove();
			}
		}

		/// <summary>
		/// The window is only hidden and removed from the taskbar, so the same instance can be
		/// brought back later through Show.
		/// </summary>
		private void BtnMainClose_Click(object sender, RoutedEventArgs e)
		{
			this.ShowInTaskbar = false;
			this.Visibility = Visibility.Hidden;
		}

		private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
		}



		/// <summary>
		/// The row's delete button carries the history item as its DataContext; its index in the
		/// combo's items is what DeleteHistory receives, and an item that is not in the list gives
		/// -1.
		/// </summary>
		private void listItem_Click(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			int index = comboUserHistory.Items.IndexOf(btn.DataContext);
			((LoginViewModel)this.DataContext).DeleteHistory(index);
		}

		private void comboUserHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void cbCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void tbAbout_MouseUp(object sender, MouseButtonEventArgs e)
		{
			tbMenu.IsChecked = false;
			AboutWindow aboutWindow = new AboutWindow();
			aboutWindow.Owner = this;
			aboutWindow.ShowDialog();
		}

		private void tbServer_MouseUp(object sender, MouseButtonEventArgs e)
		{
			tbMenu.IsChecked = false;
			ServerSetWindow serverSetWindow = new ServerSetWindow();
			serverSetWindow.Owner = this;
			serverSetWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			serverSetWindow.ShowDialog();
		}

		private void tbProxy_MouseUp(object sender, MouseButtonEventArgs e)
		{
			AppUIState.getIntance().OpenProxySetWindow();
		}

		private void register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			RegisterAccount();
		}



		/// <summary>
		/// Ignored while a login is in progress. It reuses the register panel in forgot mode,
		/// hiding every other login panel and the bottom function row. The method is also attached
		/// to the forgot-password link on the two-step password page.
		/// </summary>
		private void forgetPassword_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (viewModel.LoginState == ELoginState.E_LOGIN_LOGING) return;

			tbMenu.IsChecked = false;
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Visible;
			PageFrame.Visibility = Visibility.Collapsed;
			SetRegisterStatus(true);
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			gridAnonymousConference.Visibility = Visibility.Collapsed;
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			LoginBottomFunctionGrid.Visibility = Visibility.Collapsed;
			Keyboard.ClearFocus();
		}

		private void comboUserHistory_DropDownClosed(object sender, EventArgs e)
		{
			((LoginViewModel)this.DataContext).onDropClosed();
		}

		/// <summary>
		/// The mode is kept only when it is already verify-code login; every other mode, such as
		/// ScanQRCodeLogin, is turned into AccountPasswordLogin before the password path runs.
		/// </summary>
		public void NormalLogin_Click(object sender, RoutedEventArgs e)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
			{
				viewModel.RealLoginMode = LoginType.AccountVerifyCodeLogin;
				PhoneVerifyCodeLogin();
			}
			else
			{
				viewModel.RealLoginMode = LoginType.AccountPasswordLogin;
				NormalAccountPasswordLogin();
			}
		}

		/// <summary>
		/// Also subscribed to the two-step SMS page's login button, so the code login runs with
		/// whatever RealLoginMode that page set.
		/// </summary>
		private void PhoneVerifyCodeLogin()
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (viewModel.VerifyCodeLogin.CanExecute(null))
			{
				viewModel.VerifyCodeLogin.Execute(viewModel.RealLoginMode);
			}
		}


		/// <summary>
		/// Clears the previous error state and any third-party auth flag before checking the
		/// captcha, so a stale third-party flag cannot change the next login. The anonymous fields
		/// are cleared only when the captcha passes, right before reLogin.
		/// </summary>
		private void NormalAccountPasswordLogin()
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			InitErrorCodeStatus();
			ResetThirdAuthData();

			log.Info("---jdoe---:　NormalLogin_Click ValidCodeTB: " + ValidCodeTB.Text + ", mValidCode:" + mValidCode.CheckCode);
			// The picture captcha is enforced only for the "lanvonor" key and is compared
			// case-insensitively. On a mismatch a fresh image is generated, so the same code
			// cannot be tried again.
			if (VersionUtil.CustomerizedKey.Equals("lanvonor") && (ValidCodeTB.Text.ToUpper() != mValidCode.CheckCode.ToUpper()))
			{
				ValidCodeImage_MouseLeftButtonUp(null, null);
				((LoginViewModel)DataContext).ValidCodeError();
			}
			else
			{
				ResetAnnoymousData(viewModel);
				viewModel.reLogin();
			}
		}

		private void ResetThirdAuthData()
		{
			AccountService.GetService().IsThirdAuth = false;
		}

		/// <summary>
		/// Clears both the AccountService copies and the view model copies of the anonymous data,
		/// so a later login is not taken for a meeting join.
		/// </summary>
		private void ResetAnnoymousData(LoginViewModel viewModel)
		{
			AppUIState.getIntance().AnonymousPhoneCall = false;
			AccountService.GetService().AnonymousFulllStr = string.Empty;
			AccountService.GetService().AnonymousCodeStr = string.Empty;
			viewModel.AnonymousNumber = string.Empty;
			viewModel.AnonymousName = string.Empty;
		}

		private void AnonymousLogin_MouseLeftButtonUp(object sender, EventArgs e)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (viewModel.LoginState == ELoginState.E_LOGIN_LOGING) return;

			CallNumberTB.Focus();
			tbTitle.Text = (string)Application.Current.FindResource("anonymousCall");
			gridAnonymousConference.Visibility = Visibility.Visible;
			gridNormalLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Only a loaded, visible window shows the "join meeting" overlay; an anonymous join
		/// started while the window is hidden shows no overlay.
		/// </summary>
		public void ShowLoaing()
		{
			if (this.IsLoaded && this.Visibility == Visibility.Visible)
			{
				uc_loading.Loading((string)System.Windows.Application.Current.FindResource("JoinMeeting"));
				uc_loading.Visibility = System.Windows.Visibility.Visible;
			}
		}

		public void HideLoading()
		{
			uc_loading.Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// Reads the meeting number and name from the text boxes rather than the view model. Both
		/// must be non-empty and free of the characters ; : , = - ( ) @ # * \ [ ] { } and tab, CR
		/// or LF. For example, the name "a-b" is rejected for its hyphen.
		/// </summary>
		private void AnonymousCall_Click(object sender, EventArgs e)
		{
			log.Info("AnonymousCall_Click begin ");
			string callnumberstr = CallNumberTB.Text;
			string displayNameStr = DisplayNameTB.Text;
			if (displayNameStr.Length > 0 && callnumberstr.Length > 0)
			{
				bool isBad = Regex.IsMatch(displayNameStr, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
				isBad |= Regex.IsMatch(callnumberstr, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");

				if (isBad)
				{
					log.Info("AnonymousCall_Click, displayname or callNumber is not valid ");
					((LoginViewModel)this.DataContext).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
					((LoginViewModel)this.DataContext).LoginErrorText = (string)System.Windows.Application.Current.FindResource("displayIllegalCharHint");
					return;
				}

				// The checkboxes are two-state in practice; a null IsChecked would throw here when
				// unboxed to bool.
				CallService.GetService().InCallVideoMute = (bool)cbCameraControl.IsChecked;
				CallService.GetService().InCallMicMute = (bool)cbMicControl.IsChecked;

				AccountService.GetService().AnonymousLogin = true;
				CallService.GetService().AnonymousCall = true;
				AccountService.GetService().AnonymousCodeStr = callnumberstr;
				// A link login uses the token and path from the parsed launch parameters; any
				// other join logs in anonymously under the entered display name.
				if (AccountService.GetService().IsLxLogin)
				{
					GalvelioServiceFactory.getGalvelioService()?.LXLogin(AccountService.GetService().NameValueCollection.Get("loginToken"), AccountService.GetService().NameValueCollection.Get("loginPath"));
				}
				else
				{
					GalvelioServiceFactory.getGalvelioService()?.restAnonymousLogin(displayNameStr);
				}
				ShowLoaing();
			}
			else
			{
				log.Info("AnonymousCall_Click, displayname or callNumber is null ");
				((LoginViewModel)this.DataContext).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
				// With both fields empty, the missing-number message wins, because the number is
				// checked first.
				if (callnumberstr.Length <= 0)
					((LoginViewModel)this.DataContext).LoginErrorText = (string)System.Windows.Application.Current.FindResource("anonCallNumberIsNull");
				else
					((LoginViewModel)this.DataContext).LoginErrorText = (string)System.Windows.Application.Current.FindResource("anonCallNameIsNull");
			}
		}



		/// <summary>
		/// Switches gridNormalLogin to the register grid and sets its title, agreement row and
		/// buttons for register or forgot-password. A zero row height hides the login error hint
		/// until Step1PrevBtn_Click sets it back to 24.
		/// </summary>
		public void SetRegisterStatus(bool isForgot = false)
		{
			((LoginViewModel)DataContext).IsForgotStat = isForgot;

			rowLoginErrorHintGrid.Height = new GridLength(0);
			gridNormalLogin.Visibility = Visibility.Collapsed;
			gridRegister.Visibility = Visibility.Visible;

			if (isForgot)
			{
				tbTitle.Text = (string)Application.Current.FindResource("forgotPasswdTitle");
				ServiceAgreementSP.Visibility = Visibility.Collapsed;
				ForgotPasswordVerifyBtn.Visibility = Visibility.Visible;
				ForgotPasswordInput.Visibility = Visibility.Visible;
				RegisterVerifyBtn.Visibility = Visibility.Collapsed;
			}
			else
			{
				tbTitle.Text = (string)Application.Current.FindResource("registerTitle");
				ServiceAgreementSP.Visibility = Visibility.Visible;
				ForgotPasswordVerifyBtn.Visibility = Visibility.Collapsed;
				ForgotPasswordInput.Visibility = Visibility.Collapsed;
				RegisterVerifyBtn.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Handles a password-change callback in two flows. A successful policy reset closes the
		/// dialog and logs in again with the new password; in two-step password mode it first
		/// copies that password into TwoStepVerifyPassword so the retry uses it.
		/// </summary>
		public void onRestChangedPasswordResult(RestAPIResults result)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			// ResetPwdSourcePwdPolicy marks the reset-password flow, set by the reset window's
			// ResetAction. Any other value is treated as the register flow.
			if (viewModel.ResetPwdSource == LoginViewModel.ResetPwdSourcePwdPolicy)
			{
				if (result == RestAPIResults.E_OK)
				{
					if (mResetPasswordWindow != null && !mResetPasswordWindow.IsClosed)
					{
						mResetPasswordWindow.Close();
					}
					//密码修改成功后自动使用新密码继续登录
					if(viewModel.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
					{
						viewModel.TwoStepVerifyPassword = AccountService.GetService().LoginPassword;
						viewModel.LoginByResetPwd(viewModel.RealLoginMode, AccountService.GetService().LoginPassword);
					}
					else
					{
						viewModel.LoginByResetPwd(LoginType.AccountPasswordLogin, AccountService.GetService().LoginPassword);
					}
				}
				else
				{
					if (result == RestAPIResults.E_MODIFY_PASSWORD_ERROR)
					{
						tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
					}
				}
			}
			else
			{
				// handle register web callback result
				if (result == RestAPIResults.E_OK)
				{
					// After a successful change in the register flow, the user is logged in with
					// the new password, and Step1PrevBtn_Click resets the register panels back to
					// the login view.
					viewModel.LoginByRegister(AccountService.GetService().LoginPassword);
					Step1PrevBtn_Click(null, null);
				}
				else
				{
					if (result == RestAPIResults.E_MODIFY_PASSWORD_ERROR)
					{
						tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
					}
					else
					{
						tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
						tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
					}


				}
			}
		}

		/// <summary>
		/// Only acts in the forgot-password flow; enhance picks the strong-password rule hint. It
		/// then moves from step 1 to step 2 and starts the resend countdown.
		/// </summary>
		public void ShowForgotPwdInputNewPwdView(bool enhance)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (viewModel.RealVerifyCodeSource == VerifyCodeSource.ForgotPassword)
			{
				viewModel.RegisterPasswordHint = (enhance ? Res.GetString("StrongPwdRuleHintForChangePwd") : Res.GetString("inputPasswordEnhancementHint2"));
				RegisterStep1.Visibility = Visibility.Collapsed;
				RegisterStep2.Visibility = Visibility.Visible;
				((LoginViewModel)this.DataContext).StartResendTimer();
			}
		}

		/// <summary>
		/// On success in the forgot-password flow, it fetches the password-enhancement config
		/// before showing step 2; the config handler is expected to call
		/// ShowForgotPwdInputNewPwdView. In the register flow, step 2 opens at once. On failure,
		/// most codes set the cellphone hint text, which is then always shown.
		/// </summary>
		public void onRestGetVerificationCodeResult(RestAPIResults result)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (result == RestAPIResults.E_OK)
			{
				if (gridRegister.Visibility == Visibility.Visible)
				{
					if (viewModel.RealVerifyCodeSource == VerifyCodeSource.ForgotPassword)
					{
						AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.ForgotPwd;
						GalvelioServiceFactory.getGalvelioService()?.restEnhancePasswordConfig(viewModel.RegisterAccount);
					}
					else
					{
						RegisterStep1.Visibility = Visibility.Collapsed;
						RegisterStep2.Visibility = Visibility.Visible;
						((LoginViewModel)this.DataContext).StartResendTimer();
					}
				}
				else if (viewModel.RealVerifyCodeSource == VerifyCodeSource.VerifyCodeLogin)
				{
					log.Warn("onRestGetVerificationCodeResult, not handle this code!");
				}
			}
			else
			{
				if (result == RestAPIResults.E_USER_PHONENUM) tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBCellphoneInputErrorHint");
				else if (result == RestAPIResults.E_USER_EXISTED) tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint");
				else if (result == RestAPIResults.E_SERVER_EMPTY_PARM) tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint");
				else if (result == RestAPIResults.E_GETVC_USR_NOT_EXIST) tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNotRegisteredHint");
				else if (result == RestAPIResults.E_SERVICE_NOT_AVAILABLE || result == RestAPIResults.E_PHONE_MAX_TIMES) tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint");
				else if (result == RestAPIResults.E_USER_REGISTER_LOCKED_MSG)
				{
					tbCellphoneInputErrorHint.Text = Res.GetString("TBUserRegisterInLockedDays");
				}
				else if (result == RestAPIResults.E_REGIST_NOT_ALLOWED_TW_CELLPHONE)
				{
					tbCellphoneInputErrorHint.Text = Res.GetString("TBCellPhoneRegisterErrorForTaiwan");
				}
				else if (result == RestAPIResults.E_VERIFICATION_CODE_NOT_SUPPORT)
				{
					tbCellphoneInputErrorHint.Text = Res.GetString("registNotSupport");
				}
				else if (result == RestAPIResults.E_USER_EMAIL_SENDERR)
				{
					tbEmailInputErrorHint.Text = Res.GetString("UpdateName100010");
					tbEmailInputErrorHint.Visibility = Visibility.Visible;
				}
				else if (result == RestAPIResults.E_USER_MAXVERIFY_PER24H)
				{
					tbCellphoneInputErrorHint.Text = Res.GetString("VerifyCodeSendMaxPer24H");
				}
				// A separate if rather than part of the else-if chain, but E_NETWORK matches none
				// of the codes above, so it has the same effect; an unlisted code shows the hint
				// with its previous text.
				if (result == RestAPIResults.E_NETWORK)
				{
					tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("NetworkTestErrorDefault");
				}
				tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// A correct code advances the register flow from step 2 to step 3; a wrong one only shows
		/// the hint, leaving the user on step 2.
		/// </summary>
		public void onRestVerifyVerificationCodeResult(RestAPIResults result)
		{
			if (result == RestAPIResults.E_OK)
			{
				RegisterStep2.Visibility = Visibility.Collapsed;
				RegisterStep3.Visibility = Visibility.Visible;
			}
			else
			{
				tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// On success, the user is logged in with the registered account and the view returns to
		/// login; each known error code shows its own hint, and any other code falls back to the
		/// generic email hint.
		/// </summary>
		public void onRestRegisterResult(RestAPIResults result)
		{
			if (result == RestAPIResults.E_OK)
			{
				((LoginViewModel)DataContext).LoginByRegister();
				Step1PrevBtn_Click(null, null);
			}
			else
			{
				if (result == RestAPIResults.E_CHARACTER_ILLEGAL)
				{
					tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
				}
				else if (result == RestAPIResults.E_EMAIL_EXSIT)
				{
					tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
					tbEmailInputErrorHint.Visibility = Visibility.Visible;
				}
				else if (result == RestAPIResults.E_USER_REGISTER_LOCKED_MAIL)
				{
					// 锁定的注册账号不能使用注册相关的接口
					tbEmailInputErrorHint.Text = Res.GetString("TBUserRegisterInLockedDays");
					tbEmailInputErrorHint.Visibility = Visibility.Visible;
				}
				else if (result == RestAPIResults.E_VERIFICATION_CODE_NOT_SUPPORT)
				{
					tbEmailInputErrorHint.Text = Res.GetString("registNotSupport");
					tbEmailInputErrorHint.Visibility = Visibility.Visible;
				}
				else
				{

					tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
					tbEmailInputErrorHint.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// The format check acts as a gate: only E_OK continues to the actual RegisterAccountFuc
		/// call, and every failure shows the generic email hint.
		/// </summary>
		public void onRestCheckRegisterFormatResult(RestAPIResults result)
		{
			if (result == RestAPIResults.E_OK)
			{
				((LoginViewModel)DataContext).RegisterAccountFuc();
			}
			else
			{
				tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
				tbEmailInputErrorHint.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Client-side check only: the pattern needs one or more digits and nothing else, so "" and
		/// "138 0000" both show the hint. Sending the code is handled elsewhere.
		/// </summary>
		private void Step1NextBtn_Click(object sender, RoutedEventArgs e)
		{
			bool isMatch = Regex.IsMatch(tbRegisterCellphone.Text, @"^[0-9]\d*$");
			if (!isMatch)
			{
				tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
			}
			else tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Resets the whole register UI and returns to login, restoring the error row height of 24
		/// and the join and other-login visibility. The divider shows only when both of those are
		/// visible. A login in progress forces the account panel even in scan mode.
		/// </summary>
		private void Step1PrevBtn_Click(object sender, RoutedEventArgs e)
		{
			tbTitle.Text = string.Empty;
			RegisterStep1.Visibility = Visibility.Visible;
			RegisterStep2.Visibility = Visibility.Collapsed;
			RegisterStep3.Visibility = Visibility.Collapsed;
			rowLoginErrorHintGrid.Height = new GridLength(24);

			gridNormalLogin.Visibility = Visibility.Visible;
			gridRegister.Visibility = Visibility.Collapsed;

			tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
			tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
			tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
			tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
			tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
			tbEmailInputErrorHint.Visibility = Visibility.Collapsed;

			//加入会议相关显示
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
			viewModel.OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;

			viewModel.OtherLoginJoinMeetingDividerVisible = (viewModel.JoinMeetingVisible != Visibility.Collapsed && viewModel.OtherLoginVisible != Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;

			((LoginViewModel)DataContext).RegisterInfoClear();

			bool isScanLoginMode = ((LoginViewModel)DataContext).QRscanloginConfig.isScanLoginMode;
			grid_qrcodeLogin.Visibility = isScanLoginMode ? Visibility.Visible : Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = isScanLoginMode ? Visibility.Collapsed : Visibility.Visible;
			LoginBottomFunctionGrid.Visibility = Visibility.Visible;
			if (((LoginViewModel)DataContext).LoginState == ELoginState.E_LOGIN_LOGING)
			{
				grid_qrcodeLogin.Visibility = Visibility.Collapsed;
				gridAccountlogin.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// An empty code already fails the digits-only pattern, so both checks show the same hint.
		/// </summary>
		private void Step2NextBtn_Click(object sender, RoutedEventArgs e)
		{
			bool isMatch = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
			if ((0 >= tbRegisterVerificationCode.Text.Length) || !isMatch)
			{
				tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
			}
			else tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
		}

		private void Step2PrevBtn_Click(object sender, RoutedEventArgs e)
		{
			RegisterStep1.Visibility = Visibility.Visible;
			RegisterStep2.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The name is trimmed and written back first, so what is checked is what gets submitted.
		/// The checks then run in order, name, password and email, and a failed check leaves the
		/// later hints unchanged.
		/// </summary>
		private void Step3CompleteBtn_Click(object sender, RoutedEventArgs e)
		{
			tbRegisterName.Text = tbRegisterName.Text.Trim();
			if (Regex.IsMatch(tbRegisterName.Text, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+") || (0 >= tbRegisterName.Text.Length))
			{
				tbRegisterNameErrorHint.Text = Application.Current.FindResource("TBRegisterNameInputErrorHint").ToString();
				tbRegisterNameErrorHint.Visibility = Visibility.Visible;
			}
			else
			{
				tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;

				if (!UICommons.Base.Utils.CheckPasswordRules(tbRegisterPassword.Text, AccountService.GetService().IsStrongPasswordMode))
				{
					tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
				}
				else
				{
					tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
					if (0 >= tbRegisterEmail.Text.Length)
					{
						tbEmailInputErrorHint.Visibility = Visibility.Visible;
					}
					else tbEmailInputErrorHint.Visibility = Visibility.Collapsed;
				}
			}
		}

		private void Step3PrevBtn_Click(object sender, RoutedEventArgs e)
		{
			RegisterStep2.Visibility = Visibility.Visible;
			RegisterStep3.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The verification code is checked before the password rules; only when both pass are the
		/// two hints cleared.
		/// </summary>
		private void ResetPasswordBtn_Click(object sender, RoutedEventArgs e)
		{
			bool isMatch = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
			if ((0 >= tbRegisterVerificationCode.Text.Length) || !isMatch)
			{
				tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
			}
			else if (!UICommons.Base.Utils.CheckPasswordRules(ForgotPwdPb.Password, AccountService.GetService().IsStrongPasswordMode))
			{
				tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
			}
			else
			{
				tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
				tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
			}
		}

		private void TorreraProtocol_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// The URL is handed to the shell, which opens it with the default handler; a
				// failure is logged and the window stays as it is.
				Process.Start(AppUIManager.GetManager().ServiceProtocolUrl);
			}
			catch (Exception ex)
			{
				log.Warn("fail to open service agreement url " + ex.Message);
			}
		}

		private void TorreraPrivacy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				Process.Start(AppUIManager.GetManager().PrivacyPolicyUrl);
			}
			catch (Exception ex)
			{
				log.Warn("fail to open service agreement url " + ex.Message);
			}
		}

		private void Window_KeyUp(object sender, KeyEventArgs e)
		{

		}

		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws unless the left button is down, so the button is checked again at
			// the time of the call.
			if (Mouse.LeftButton == MouseButtonState.Pressed)
			{
				this.DragMove();
			}
		}


		private void tbRegisterCellphone_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Setting Handled drops typed input that contains any non-digit before it reaches the
			// cellphone box.
			Regex re = new Regex("[^0-9]+");
			e.Handled = re.IsMatch(e.Text);
		}

		/// <summary>
		/// With a stored password, changing the user name clears the password box, so another
		/// account's saved password is not kept. A name that matches no history entry gets
		/// auto-login turned back on.
		/// </summary>
		private void comboUserHistory_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (((LoginViewModel)DataContext).StorePassword)
			{
				passwordBox.Password = "";
			}
			bool userFound = ((LoginViewModel)DataContext).UpdateCurrentUsersInfo(comboUserHistory.Text);

			if (!userFound)
			{
				((LoginViewModel)DataContext).IsAutoLogin = true;
			}
		}

		private void passwordBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the password box triggers the same login as the button; focus is moved to
			// the button first.
			if (e.Key == Key.Return)
			{
				NormalLoginBtn.Focus();
				NormalLogin_Click(sender, e);
			}
		}

		private void tbMenu_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A double right-click on the menu toggles the server-setting menu item.
			if (e.ClickCount == 2)
			{
				LoginViewModel viewModel = this.DataContext as LoginViewModel;
				viewModel.MenuSetServerVisible = (viewModel.MenuSetServerVisible == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
			}
		}

		/// <summary>
		/// Opens the selected platform's URL in the default handler and shows a "please wait"
		/// overlay; nothing happens when no platform or URL is set.
		/// </summary>
		private void ThirdLoginContinueBtn_Click(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(((LoginViewModel)DataContext).CurrentPlatform?.url))
			{
				Process.Start(((LoginViewModel)DataContext).CurrentPlatform.url);
				// 显示“请稍候...”
				uc_loading.Loading((string)System.Windows.Application.Current.FindResource("pleasewait"));
			}
		}

		/// <summary>
		/// Going back to step1 through the CurrentSSOStep setter from a later step also runs
		/// ChangeCurrentSSOStep for that later step.
		/// </summary>
		private void ThirdLoginCancelBtn_Click(object sender, RoutedEventArgs e)
		{
			gridThirdLogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			gridOtherLoginMode.Visibility = Visibility.Visible;
			stkpSelectLoginMode.Visibility = Visibility.Visible;
			CurrentSSOStep = SSOLoginStep.step1;
		}

		/// <summary>
		/// Enters SSO step1: the login-mode chooser replaces the account panels and the register
		/// entry is hidden.
		/// </summary>
		private void tbThirdLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			gridNormalLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			((LoginViewModel)this.DataContext).RegisterAccountVisible = Visibility.Collapsed;
			gridAnonymousConference.Visibility = Visibility.Collapsed;
			gridOthoerAccount.Visibility = Visibility.Visible;
			stkpSelectLoginMode.Visibility = Visibility.Visible;
			CurrentSSOStep = SSOLoginStep.step1;
			Keyboard.ClearFocus();
		}

		/// <summary>
		/// Only the first added item is used; an item that is not a ThirdPlatform reaches
		/// UpdateCurrentPlatformInfo as null.
		/// </summary>
		private void comboPlatformName_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e != null && e.AddedItems.Count > 0)
			{
				var platform = e.AddedItems[0] as ThirdPlatform;
				((LoginViewModel)DataContext).UpdateCurrentPlatformInfo(platform);
			}
		}

		/// <summary>
		/// Clears the anonymous link and fields in both AccountService and the view model, then
		/// starts the third-party login with the link URL saved by AppService.
		/// </summary>
		public void ThirdAuthLoginCall()
		{
			string param = AppService.GetService().LinkUrl;
			log.Info("---ThirdAuthLoginCall---" + param);
			AccountService.GetService().AnonymousFulllStr = string.Empty;
			AccountService.GetService().AnonymousCodeStr = string.Empty;
			((LoginViewModel)DataContext).AnonymousNumber = string.Empty;
			((LoginViewModel)DataContext).AnonymousName = string.Empty;
			((LoginViewModel)DataContext).ThirdLogin(param);
		}

		/// <summary>
		/// Toggles between QR and account login. Going to QR mode makes sure the shared timer
		/// exists and runs, and asks for a new QR code if the last query failed or went stale. The
		/// chosen mode is saved at once, so the next start opens in the same mode.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (QRcodeModeButton.Visibility == Visibility.Visible)
			{
				ToAccountModeLogin();
				timer?.Stop();
			}
			else
			{
				// CheckQRcodeInfo creates, starts and assigns the timer, so timer is not null on
				// the next line.
				if (timer == null)
				{
					CheckQRcodeInfo();
				}
				if (!timer.IsEnabled)
				{
					timer.Start();
				}
				ToQRModeLogin();
				var viewModel = (LoginViewModel)DataContext;
				if (viewModel?.LoginQRInfoQuerySuccessful == false)
				{
					GalvelioServiceFactory.getGalvelioService()?.getLoginQRInfo();
				}
			}
			((LoginViewModel)DataContext).QRscanloginConfig.isScanLoginMode = ((LoginViewModel)DataContext).isScanMode;
			DatabaseService.GetService().UpdateQRCodeConfig(((LoginViewModel)DataContext).QRscanloginConfig);
		}

		private void tbJoinMeeting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			gridNormalLogin.Visibility = Visibility.Collapsed;
			log.Info($"gridAnonymousConference Visible GoToAnonymousWindow");
			gridAnonymousConference.Visibility = Visibility.Visible;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.JoinMeetingVisible = Visibility.Collapsed;
			viewModel.OtherLoginVisible = Visibility.Collapsed;
			viewModel.OtherLoginJoinMeetingDividerVisible = Visibility.Collapsed;

			viewModel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
			Keyboard.ClearFocus();
			InitErrorCodeStatus();
		}

		private void NormalLoginregister_Click(object sender, RoutedEventArgs e)
		{
			RegisterAccount();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			GalvelioServiceFactory.getGalvelioService()?.getLoginQRInfo();
		}

		#region 定时器
		/// <summary>
		/// Runs every 5 seconds and only marks the QR code stale; a new code is requested later,
		/// when the QR mode is entered again and sees LoginQRInfoQuerySuccessful false.
		/// </summary>
		private void QRCodeTimer_Tick(object s, EventArgs arg)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			LoginQRInfo qrCodeInfo = viewModel?.LoginQRCodeInfo;
			if (qrCodeInfo != null)
			{
				// If storedTime is null, the span is null. The comparison below is then false
				// and the code is never marked stale.
				double? elapsedSeconds = (DateTime.Now - qrCodeInfo?.storedTime)?.TotalSeconds;
				// Five seconds are taken off the lifetime when it is longer than 5, so the code
				// counts as stale before the server drops it. For example, storeDuration 60 gives
				// a limit of 55, and at 57 s elapsed the difference is 2, so it is marked;
				// storeDuration 3 keeps 3.
				long? duration = qrCodeInfo?.storeDuration - 5 > 0 ? qrCodeInfo?.storeDuration - 5 : qrCodeInfo?.storeDuration;
				double? secondsPastLimit = elapsedSeconds - duration;
				if (secondsPastLimit > 0.0)
				{
					viewModel.LoginQRInfoQuerySuccessful = false;
				}
			}
		}

		private void CheckQRcodeInfo()
		{
			// Each call stops the running timer and replaces the static field with a new one. The
			// static field means the timer is shared by every LoginWindow instance.
			timer?.Stop();
			timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromMilliseconds(5000);
			//启动时钟  
			timer.Start();
			timer.Tick += QRCodeTimer_Tick;
		}
		#endregion

		#region 企业域名登录
		/// <summary>
		/// Step0 is the plain account login, step1 the login-mode chooser, step2 the domain input
		/// and step3 the domain search by email. The field is written directly by
		/// ChangeCurrentSSOStep and tbSearchMyEntDomain, bypassing the setter.
		/// </summary>
		private SSOLoginStep currentSSOStep = SSOLoginStep.step0;
		public enum SSOLoginStep
		{
			step0,
			step1,
			step2,
			step3
		}


		public SSOLoginStep CurrentSSOStep
		{
			get
			{
				return currentSSOStep;
			}
			set
			{
				// Only a move to an earlier step runs ChangeCurrentSSOStep, which undoes the
				// current step's panels; its own write to the field is then replaced by value. For
				// example, going from step2 to step1 hides the domain input and shows the chooser.
				if(currentSSOStep > value)
					ChangeCurrentSSOStep();
				currentSSOStep = value;
			}
		}

		/// <summary>
		/// Shows the third-party platform panel inside gridMain and loads the platform list; the
		/// QR, account and register entries are hidden while it is open.
		/// </summary>
		private void buttonCertifiBodyLogin_Click(object sender, RoutedEventArgs e)
		{
			gridNormalLogin.Visibility = Visibility.Collapsed;
			gridOtherLoginMode.Visibility = Visibility.Collapsed;
			stkpSelectLoginMode.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Visible;
			gridRegister.Visibility = Visibility.Collapsed;

			gridThirdLogin.Visibility = Visibility.Visible;

			((LoginViewModel)DataContext).GetThirdPlatform();
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			((LoginViewModel)DataContext).RegisterAccountVisible = Visibility.Collapsed;

		}

		/// <summary>
		/// Forward move to step2, so the setter does not run ChangeCurrentSSOStep.
		/// </summary>
		private void buttonSSOLogin_Click(object sender, RoutedEventArgs e)
		{
			stkpSelectLoginMode.Visibility = Visibility.Collapsed;
			stkpSSOLoginWidthDomain.Visibility = Visibility.Visible;
			tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SSOLoginHint");

			CurrentSSOStep = SSOLoginStep.step2;
		}


		private void tbEnterpriseDomain_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty domain disables Continue and dims it to 0.3 opacity; any text enables it at
			// full opacity.
			if (tbEnterpriseDomain.Text.Length > 0)
			{
				btnContinue.IsEnabled = true;
				btnContinue.Opacity = 1;
			}
			else
			{
				btnContinue.IsEnabled = false;
				btnContinue.Opacity = 0.3;
			}
		}
		#region 返回
		/// <summary>
		/// Focus moves to the back border first, so a focused text box loses focus before the
		/// panels change.
		/// </summary>
		private void borderGetBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			borderGetBack.Focus();
			ChangeCurrentSSOStep();
		}

		/// <summary>
		/// Goes back one step from the current one. Step1 returns to the full account login and
		/// recomputes the join, other-login and divider visibility. Step2 returns to the chooser
		/// and clears the domain unless it is remembered. Step3 restores the domain-entry hints and
		/// clears the field. Step0 does nothing.
		/// </summary>
		private void ChangeCurrentSSOStep()
		{
			switch(CurrentSSOStep)
			{
				case SSOLoginStep.step1:
					gridOthoerAccount.Visibility = Visibility.Collapsed;
					stkpSelectLoginMode.Visibility = Visibility.Collapsed;
					gridAccountlogin.Visibility = Visibility.Visible;
					gridNormalLogin.Visibility = Visibility.Visible;
					LoginBottomFunctionGrid.Visibility = Visibility.Visible;
					var viewModel = (LoginViewModel)DataContext;
					viewModel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
					viewModel.JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
					viewModel.OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
					viewModel.OtherLoginJoinMeetingDividerVisible = (viewModel.JoinMeetingVisible != Visibility.Collapsed && viewModel.OtherLoginVisible != Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
					currentSSOStep = SSOLoginStep.step0;
					break;
				case SSOLoginStep.step2:
					stkpSSOLoginWidthDomain.Visibility = Visibility.Collapsed;
					stkpSelectLoginMode.Visibility = Visibility.Visible;
					tbLoginHint.SetResourceReference(TextBlock.TextProperty, "OtherAccoutLoginHint");
					currentSSOStep = SSOLoginStep.step1;
					if (!((LoginViewModel)DataContext).RemeberDomain)
					{
						((LoginViewModel)DataContext).EnterpriseDomain = string.Empty;
					}
					break;
				case SSOLoginStep.step3:
					gridManageEntDomain.Visibility = Visibility.Visible;
					tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SSOLoginHint");
					tbPlaceHolder.SetResourceReference(TextBlock.TextProperty, "EntDomainPlaceHolder");
					((LoginViewModel)DataContext).EnterpriseDomain = string.Empty;
					tbEntInfoInputErrorHint.SetResourceReference(TextBlock.TextProperty, "SearchEntDomainErrorHint");
					tbEntInfoInputErrorHint.Visibility = Visibility.Collapsed;
					currentSSOStep = SSOLoginStep.step2;
					break;
			}
		}


		private void btnGetBack_Click(object sender, RoutedEventArgs e)
		{
			ChangeCurrentSSOStep();
		}
		#endregion
		/// <summary>
		/// 搜索企业域名
		/// </summary>
		private void tbSearchMyEntDomain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Moving focus to virtualBtn takes it off the domain box before the placeholder and
			// hint are switched to email search.
			virtualBtn.Focus();
			gridManageEntDomain.Visibility = Visibility.Collapsed;
			tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SearchEntDomainLoginHint");
			tbPlaceHolder.SetResourceReference(TextBlock.TextProperty, "EntEmailPlaceHolder");

			tbEntInfoInputErrorHint.SetResourceReference(TextBlock.TextProperty, "NotFoundMatchDomainErrorHint");
			tbEntInfoInputErrorHint.Visibility = Visibility.Collapsed;
			((LoginViewModel)DataContext).EnterpriseDomain = string.Empty;
			currentSSOStep = SSOLoginStep.step3;
		}

		public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
		{
			((LoginViewModel)DataContext).onEnterpriseDomainResponse(buf, result);
		}

		private void stkpSSOLoginWidthDomain_MouseMove(object sender, MouseEventArgs e)
		{
			// Marks MouseMove as handled so handlers higher in the visual tree do not receive it
			// while the pointer is over the SSO domain panel.
			e.Handled = true;
		}
		#endregion

		//临时匿名通话
		private void tbgoBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			AccountloginInit(true);
		}

		private void anRegister_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			RegisterAccount();
		}

		private void AnonymousPhoneCalll_Click(object sender, RoutedEventArgs e)
		{
			// When the name check fails, the filtered name becomes the anonymous name. With an
			// empty name the join stops here.
			if (!AppUIState.getIntance().CheckString(DisplayNameTB.Text, out string checkedName))
			{
				ViewModelLocator.Instance.LoginVM.IsAnonymousNameChecked = false;
				ViewModelLocator.Instance.LoginVM.AnonymousName = checkedName;
				if (string.IsNullOrWhiteSpace(checkedName))
					return;
			}

			// The call source is recorded before either branch, so both the direct join and the
			// verified join are counted as joins from the login window.
			CallService.GetService().CallSource = ParticipateMeetingEnum.LoginJoinMeeting;
			// Private-cloud versions always skip phone verification; JumpOverVerify is consumed by
			// this call.
			if (JumpOverVerify || VersionUtil.IsPrivateCloudVersion())
			{
				JumpOverVerify = false;
				AppUIState.getIntance().AnonymousPhoneCall = false;
				AnonymousCall_Click(null, null);
			}
			else
			{
				CallService.GetService().InCallVideoMute = (bool)cbCameraControl.IsChecked;
				CallService.GetService().InCallMicMute = (bool)cbMicControl.IsChecked;
				// AnonymousPhoneCall is set only when the CMR allows anonymous calls. It decides
				// in tbSendVerifyCdode_MouseLeftButtonUp whether the SMS code is for joining or for
				// logging in.
				AppUIState.getIntance().AnonymousPhoneCall = !AccountService.GetService().IsCmrNotSupportAnonymousCall;
				AnonymousVerifyPhoneStep();
			}
		}

		private void comboCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (comboCountryCode.SelectedItem != null)
			{
				((LoginViewModel)DataContext).SelectCountryCode = comboCountryCode.SelectedItem as CountryCode;
			}
		}

		/// <summary>
		/// Ignored while a code is being sent or after one has been sent. The source tells the
		/// service callbacks whether the code is for joining a meeting or for logging in.
		/// </summary>
		private void tbSendVerifyCdode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			string phone = viewModel.AnonymousPhoneWithCountryCode;
			if (string.IsNullOrEmpty(phone))
			{
				viewModel.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
				viewModel.VerifyCodeErrorTip = (string)Application.Current.TryFindResource("PhoneNumberEmpty");
				return;
			}
			if (viewModel.VerifyCodeStatus == VerifyCodeStatus.StartSending || viewModel.HaveSendedVerifyCode)
			{
				return;
			}

			viewModel.RealVerifyCodeSource = AppUIState.getIntance().AnonymousPhoneCall ? VerifyCodeSource.LoginJoinMeeting : VerifyCodeSource.VerifyCodeLogin;

			GalvelioServiceFactory.getGalvelioService()?.restAnonymousVerficationCode(phone, false);
		}

		private void VerifyCodeBtn_Click(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// A triple right-click joins straight away without SMS verification.
		/// </summary>
		private void VerifyCodeBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 3)
			{
				AppUIState.getIntance().AnonymousPhoneCall = false;
				AnonymousCall_Click(null, null);
			}
		}

		private void LoginanonyVerifyPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			AccountloginInit(true);
		}

		private void tbgoBackVerifyPhone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Going back to the anonymous panel clears the CMR flag that forced phone
			// verification.
			AccountService.GetService().IsCmrNotSupportAnonymousCall = false;
			gridAnonymousConference.Visibility = Visibility.Visible;
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			InitErrorCodeStatus();
		}

		private void InitErrorCodeStatus()
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.InitCodeStatus();
		}
		// handle get anonymous verfication code web result
		public void onRestGetAnonymousVerficationCodeResult(RestAPIResults result)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (result == RestAPIResults.E_OK)
			{
				// HaveSendedVerifyCode blocks further sends in tbSendVerifyCdode_MouseLeftButtonUp
				// until something resets it; any failure is passed on to the view model's
				// login-result handling.
				viewModel.HaveSendedVerifyCode = true;
				viewModel.VerifyCodeStatus = VerifyCodeStatus.StartSending;
				ShowToast((string)Application.Current.TryFindResource("verifycodeSendSuccessful"));

			}
			else
			{
				viewModel.onLoginResult(result);
			}
		}

		private void comboCountryCodeAccountLogin_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (comboCountryCodeAccountLogin.SelectedItem != null)
			{
				((LoginViewModel)DataContext).SelectCountryCode = comboCountryCodeAccountLogin.SelectedItem as CountryCode;
			}
		}

		/// <summary>
		/// A triple right-click arms JumpOverVerify and shows a note next to the display-name box
		/// for 3000 ms.
		/// </summary>
		private void AnonymousPhoneCalll_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 3)
			{
				JumpOverVerify = true;

				FrameworkElement popupFocusFE = AppUtils.FindChild<TextBox>(this, "DisplayNameTB")?.FirstOrDefault();
				if (popupFocusFE != null)
				{
					AppUIState.getIntance().popupNotify("点击立即加入会议", popupFocusFE, 250, 3000);
				}
			}
		}

		private void gridAnonymousConference_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The bypass lasts only while the anonymous panel is visible.
			if (!(bool)e.NewValue)
			{
				JumpOverVerify = false;
			}
		}

		private void tbgoBackPersonalInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
			gridAnonymousVerifyPhone.Visibility = Visibility.Visible;
			InitErrorCodeStatus();
		}

		/// <summary>
		/// Shows only the phone-verification panel and resets the code error state; the register
		/// entry follows the manager's setting.
		/// </summary>
		private void AnonymousVerifyPhoneStep()
		{
			gridAnonymousVerifyPhone.Visibility = Visibility.Visible;
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			gridAnonymousConference.Visibility = Visibility.Collapsed;
			gridNormalLogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
			InitErrorCodeStatus();
		}

		private void ToAnonymousLoginFirstStep()
		{
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			gridNormalLogin.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			log.Info($"gridAnonymousConference Visible ToAnonymousLoginFirstStep");
			gridAnonymousConference.Visibility = Visibility.Visible;
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Hides PageFrame too, so a two-step page left from an earlier attempt does not remain
		/// over the QR panel.
		/// </summary>
		private void ScanQRCodeLoginInit()
		{
			grid_qrcodeLogin.Visibility = Visibility.Visible;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			PageFrame.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Resets every panel to the account login view. needNotCall is true when coming back from
		/// the anonymous screens, so a pending phone-verified join is dropped.
		/// </summary>
		private void AccountloginInit(bool needNotCall = false)
		{
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Visible;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			gridOthoerAccount.Visibility = Visibility.Collapsed;
			gridAnonymousConference.Visibility = Visibility.Collapsed;
			gridNormalLogin.Visibility = Visibility.Visible;
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			PageFrame.Visibility = Visibility.Collapsed;
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
			viewModel.JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
			viewModel.OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
			viewModel.OtherLoginJoinMeetingDividerVisible = (viewModel.JoinMeetingVisible != Visibility.Collapsed && viewModel.OtherLoginVisible != Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
			InitErrorCodeStatus();
			if (needNotCall)
			{
				AppUIState.getIntance().AnonymousPhoneCall = false;
			}
		}

		private void RegisterAccount()
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			if (viewModel.LoginState == ELoginState.E_LOGIN_LOGING) return;

			tbMenu.IsChecked = false;
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Visible;
			SetRegisterStatus(false);
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;

			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridAnonymousConference.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
			PageFrame.Visibility = Visibility.Collapsed;
		}
		// 切换到扫码登录
		private void ToQRModeLogin()
		{
			grid_qrcodeLogin.Visibility = Visibility.Visible;
			gridMain.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed; ;
			PageFrame.Visibility = Visibility.Collapsed;
			((LoginViewModel)DataContext).isScanMode = true;
			((LoginViewModel)DataContext).RealLoginMode = LoginType.ScanQRCodeLogin;
		}
		// 切换到账户登录
		private void ToAccountModeLogin()
		{
			grid_qrcodeLogin.Visibility = Visibility.Collapsed;
			gridMain.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Visible;
			AccountModeButton.Visibility = Visibility.Collapsed;
			QRcodeModeButton.Visibility = Visibility.Collapsed;
			((LoginViewModel)DataContext).isScanMode = false;
			((LoginViewModel)DataContext).RealLoginMode = LoginType.AccountPasswordLogin;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed; ;
			InitErrorCodeStatus();
			PageFrame.Visibility = Visibility.Collapsed;
		}
		private void ToSetRegisterAndLoginInfo()
		{
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Visible;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			PageFrame.Visibility = Visibility.Collapsed;
		}


		/// <summary>
		/// A new page is created and wired on each visit. Back restores the menu and returns to
		/// password login, and its login button runs the SMS code login.
		/// </summary>
		private void ToTwoStepPhoneCodeVerifyPage()
		{
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			PageFrame.Visibility = Visibility.Visible;
			PhoneCodeVerifyPage phoneCodePage = new PhoneCodeVerifyPage();
			MoreMenuSp.Visibility = Visibility.Collapsed;
			BtnMainMin1.Visibility = Visibility.Collapsed;
			phoneCodePage.BackTb.MouseLeftButtonDown += TwoStepVerifySmsCodeBackTb_MouseLeftButtonDown;
			phoneCodePage.LoginBtnClickedEvent += this.PhoneVerifyCodeLogin;
			PageFrame.NavigationService.Navigate(phoneCodePage);
		}

		/// <summary>
		/// The window buttons hidden for the page come back, and the mode is set to password login
		/// again.
		/// </summary>
		private void TwoStepVerifySmsCodeBackTb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			MoreMenuSp.Visibility = Visibility.Visible;
			BtnMainMin1.Visibility = Visibility.Visible;
			ToAccountModeLogin();
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.RealLoginMode = LoginType.AccountPasswordLogin;
		}

		/// <summary>
		/// The two-step password page reuses the forgot-password flow and the normal password login
		/// for its link and button.
		/// </summary>
		private void ToTwoStepPasswordVerifyPage()
		{
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Collapsed;
			PageFrame.Visibility = Visibility.Visible;
			MoreMenuSp.Visibility = Visibility.Collapsed;
			BtnMainMin1.Visibility = Visibility.Collapsed;
			PasswordVerifyPage passwordPage = new PasswordVerifyPage();
			passwordPage.BackTb.MouseLeftButtonDown += TwoStepVerifyPwdBackTb_MouseLeftButtonDown;
			MoreMenuSp.Visibility = Visibility.Collapsed;
			passwordPage.ForgetPasswordTb.MouseLeftButtonDown += this.forgetPassword_MouseLeftButtonUp;
			passwordPage.LoginBtnClickedEvent += NormalAccountPasswordLogin;
			PageFrame.NavigationService.Navigate(passwordPage);
		}

		/// <summary>
		/// Going back from the password page returns to SMS-code login, clears the token error hint
		/// and hides the frame.
		/// </summary>
		private void TwoStepVerifyPwdBackTb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
			gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
			gridAccountlogin.Visibility = Visibility.Visible;
			MoreMenuSp.Visibility = Visibility.Visible;
			BtnMainMin1.Visibility = Visibility.Visible;
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.TwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
			InitErrorCodeStatus();
			viewModel.RealLoginMode = LoginType.AccountVerifyCodeLogin;
			PageFrame.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Fills the dialog with the account and credential for the current mode: password login
		/// uses the stored password, code login uses the SMS code and phone, and two-step password
		/// login uses that password and phone. Other modes pass the user name with an empty
		/// credential. ShowDialog blocks until the dialog closes.
		/// </summary>
		public void ShowResetPasswordWindow(int resetPwdSource, bool enhacnePwd, bool isPwdExpired = false, bool isInitPwd = false)
		{
			LoginViewModel viewModel = ViewModelLocator.Instance.LoginVM;
			string pwd = string.Empty;
			string uname = viewModel.UserName;
			if(viewModel.RealLoginMode == LoginType.AccountPasswordLogin)
			{
				pwd = AccountService.GetService().LoginPassword;
			}

			if(viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
			{
				pwd = viewModel.AnonyMousVerifyCode;
				uname = viewModel.AnonymousPhoneWithCountryCode;
			}

			if(viewModel.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
			{
				pwd = viewModel.TwoStepVerifyPassword;
				uname = viewModel.TwoStepVerifyPhoneWithCountryCode;
			}
			ResetPasswordMode mode = (enhacnePwd ? ResetPasswordMode.Enhancement : ResetPasswordMode.Default);
			mResetPasswordWindow = new ResetPasswordWindow(mode, viewModel.RealLoginMode, uname, pwd, isPwdExpired);
			mResetPasswordWindow.Owner = this;
			mResetPasswordWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			if(isInitPwd)
			{
				mResetPasswordWindow.ResetHintTb.Text = Res.GetString("ResetPwdReasonInitPwd");
			}
			// Action 1 records which flow asked for the reset, which onRestChangedPasswordResult
			// later compares with ResetPwdSourcePwdPolicy; action 0 marks the dialog as gone.
			mResetPasswordWindow.ResetAction += (actionType) =>
			{
				if(actionType == 1)
				{
					viewModel.ResetPwdSource = resetPwdSource;
				}

				if(actionType == 0)
				{
					mIsResetPwdWindowShow = false;
				}
			};
			mIsResetPwdWindowShow = true;
			mResetPasswordWindow.ShowDialog();
		}

		public bool IsResetPwdWindowShow
		{
			get
			{
				return mIsResetPwdWindowShow;
			}
		}

		private void ForgotPwdPb_PasswordChanged(object sender, RoutedEventArgs e)
		{
			((LoginViewModel)DataContext).ForgotPassword = ForgotPwdPb.Password;
		}

		private void ShowForgotPwdBtn_OnClick(object sender, RoutedEventArgs e)
		{
			LoginViewModel viewModel = (LoginViewModel)DataContext;
			viewModel.UpdateForgotPasswordShowStatus();
		}

		/// <summary>
		/// An indeterminate box or a missing control both count as unchecked.
		/// </summary>
		public bool DisableCameraChecked()
		{
			return cbCameraControl?.IsChecked ?? false ;
		}
		public bool DisableMicChecked()
		{
			return cbMicControl?.IsChecked ?? false;
		}

		/// <summary>
		/// The previous validity is passed in, so CheckTextBoxInput can compare against it; the
		/// result is stored for AnonymousPhoneCalll_Click.
		/// </summary>
		private void DisplayNameTB_TextChanged(Object sender, TextChangedEventArgs e)
		{
			var lastValue = ViewModelLocator.Instance.LoginVM.IsAnonymousNameChecked;
			var isNameValid = AppUIState.getIntance().CheckTextBoxInput(DisplayNameTB, e, lastValue);
			ViewModelLocator.Instance.LoginVM.IsAnonymousNameChecked = isNameValid;

		}

		private void tbRegisterName_TextChanged(Object sender, TextChangedEventArgs e)
		{
			// The previous validity is read from whether the error hint is shown, so the hint
			// itself is the only stored state.
			var wasAccepted = tbRegisterNameErrorHint.Visibility != Visibility.Visible;
			var isAccepted = AppUIState.getIntance().CheckTextBoxInput(tbRegisterName, e, wasAccepted);
			if (isAccepted)
				tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
			else
			{
				tbRegisterNameErrorHint.Visibility = Visibility.Visible;
				tbRegisterNameErrorHint.Text = Application.Current.FindResource("NotSupportEmoticonsAndSpecialSymbols").ToString();
			}
		}

		private void AnnoDisplayNameTB_TextChanged(Object sender, TextChangedEventArgs e)
		{
			var wasAccepted = tbAnnoDisplayNameErrorHint.Visibility != Visibility.Visible;
			var isAccepted = AppUIState.getIntance().CheckTextBoxInput(AnnoDisplayNameTB, e, wasAccepted);
			tbAnnoDisplayNameErrorHint.Visibility = isAccepted ? Visibility.Collapsed : Visibility.Visible;
		}
        /// <summary>
        /// mIsLastLoginPwd is true only between SetPwdFromLastLogin and the next key press in the
        /// box. While it is set, the restored password does not replace
        /// AccountService.LoginSecurePwd, and the login button's enabled state is still refreshed.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!mIsLastLoginPwd)
            {
                // The using block disposes the SecurePassword instance read here when the block
                // ends. The value handed to AccountService below is read separately, from a
                // second access to the property.
                using (passwordBox.SecurePassword)
                {
                    if (!mIsLastLoginPwd && passwordBox.SecurePassword.Length > 0)
                    {
                        AccountService.GetService().LoginSecurePwd = passwordBox.SecurePassword;
                        AccountPwdIntpuHintTb.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                log.Info("ignore last login pwd input changed");
            }
            LoginViewModel viewModel = (LoginViewModel)DataContext;
            viewModel.CheckLoginButtonEnable();
        }

        private void PasswordBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any key press marks the content as typed by the user, so the next change is copied
            // into AccountService.
            mIsLastLoginPwd = false;
        }

        //恢复上一次保存登录密码
        private bool mIsLastLoginPwd = false;
        /// <summary>
        /// The flag is set before Password is assigned, because that assignment raises
        /// PasswordChanged at once. An empty pwd leaves the box and the flag unchanged, and because
        /// pwd is non-empty here the hint is always collapsed.
        /// </summary>
        public void SetPwdFromLastLogin(string pwd)
        {
            if (!string.IsNullOrEmpty(pwd))
            {
                mIsLastLoginPwd = true;
                passwordBox.Password = pwd;
                AccountPwdIntpuHintTb.Visibility = string.IsNullOrEmpty(pwd) ? Visibility.Visible : Visibility.Collapsed;
                LoginViewModel viewModel = (LoginViewModel)DataContext;
                viewModel.CheckLoginButtonEnable();
            }
        }

        private void PasswordBox_OnFocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The hint is shown when AccountService holds no plain-text password.
            AccountPwdIntpuHintTb.Visibility = string.IsNullOrEmpty(AccountService.GetService().LoginPassword) ? Visibility.Visible : Visibility.Collapsed;
        }
	}
}
