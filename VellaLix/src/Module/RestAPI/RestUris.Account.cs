using System;

namespace VellaLix.Module.RestAPI
{
    /// <summary>The addresses of the login window's account requests: codes, registration, passwords, QR, token, third-party and enterprise login.</summary>
    public partial class RestUris
    {
        public Uri getVerifyCode() => Build("verifycode");
        public Uri getCheckVerifyCode() => Build("verifycode/check");
        public Uri getVerifyCodeLogin() => Build("login/verifycode");
        public Uri getRegister() => Build("register");
        public Uri getCheckRegisterFormat() => Build("register/check");
        public Uri getRegisterAndLogin() => Build("register/login");
        public Uri getEnhancePasswordConfig(string account) => Build("password/config", "account", account);
        public Uri getChangePassword() => Build("user/password");
        /// <summary>POST asks for a new QR code, PUT logs in with a confirmed one.</summary>
        public Uri getLoginQRCode() => Build("login/qrcode");
        public Uri getLoginQRCodeStatus(string qrCodeId) => Build("login/qrcode/" + Path(qrCodeId) + "/status");
        public Uri getScanAutoLogin() => Build("login/qrcode/auto");
        public Uri getTokenLogin() => Build("login/token");
        public Uri getThirdLogin() => Build("login/third");
        public Uri getLdapEnterpriseDomain(string domain) => Build("ldap/domain", "domain", domain);
    }
}
