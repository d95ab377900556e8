namespace VellaLix.Service.GalvelioService.Enhancement
{
    /// <summary>Why the password policy was asked for, which decides what the answer opens.</summary>
    public enum EnhancePwdConfigSource
    {
        PasswordPolicy,
        InitPassword,
        PasswordExpired,
        ForgotPwd,
    }
}
