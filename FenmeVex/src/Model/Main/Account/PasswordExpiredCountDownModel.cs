/*
 * Bindable holder for a password-expiry day count; the long value starts at 0 and is stored
 * without any range check, so negative values pass through.
 */
using FenmeVex.View.Utils;

namespace FenmeVex.Model.Main.Account
{
    public class PasswordExpiredCountDownModel : FenmeVex.View.XyObservableObject
    {
        long mPasswordExpiredDays = 0;

        public long PasswordExpiredDays
        {
            get { return mPasswordExpiredDays; }
            set
            {
                mPasswordExpiredDays = value;
                RaisePropertyChanged("PasswordExpiredDays");
            }
        }
    }
}
