namespace FenmeVex.View
{
    /// <summary>
    /// What the login view model asks of the login window.
    /// </summary>
    public interface ILoginView
    {
        /// <summary>Fills the password box with the saved password of the last login.</summary>
        void SetPwdFromLastLogin(string pwd);
    }
}
