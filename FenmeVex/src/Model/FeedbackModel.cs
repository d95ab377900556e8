/*
 * Holds the bindable state of a feedback screen: three contact strings (CustomServiceGalvelio,
 * CustomerServicePhone, OfficialSite), the feedback text, a log upload progress string, and
 * Visibility flags for parts of the view. Each property has a private backing field; its setter
 * stores the value and calls RaisePropertyChanged with the property's own name so WPF bindings
 * refresh. Only the three contact strings filter input: a null or whitespace value is dropped
 * without notification, so once set they cannot be cleared back to empty. No setter compares the
 * new value with the old, so every accepted assignment notifies even when nothing changed.
 */
using log4net;
using System.Windows;

namespace FenmeVex.Model
{
    public class FeedbackModel : GalaSoft.MvvmLight.ObservableObject
    {
        private ILog log = LogManager.GetLogger(typeof(FeedbackModel).Name);

        /// <summary>
        /// Starts as string.Empty, so the getter returns empty until the first non-blank value
        /// arrives.
        /// </summary>
        string mCustomServiceGalvelio = string.Empty;
        public string CustomServiceGalvelio 
        {
            get { return mCustomServiceGalvelio; }
            set
            {
                // Null, empty and whitespace-only values are ignored without a notification; for
                // example, assigning " " leaves both the stored text and the view unchanged.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    mCustomServiceGalvelio = value;
                    // The literal must match the property name exactly, or bindings to
                    // CustomServiceGalvelio will not refresh.
                    RaisePropertyChanged("CustomServiceGalvelio");
                }
            }
        }

        string mCustomerServicePhone = string.Empty;
        public string CustomerServicePhone 
        {
            get { return mCustomerServicePhone; }
            set
            {
                // Same rule as CustomServiceGalvelio: a blank value leaves the previous phone number
                // in place.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    mCustomerServicePhone = value;
                    RaisePropertyChanged("CustomerServicePhone");
                }
            }
        }

        string mOfficialSite = string.Empty;
        public string OfficialSite 
        {
            get { return mOfficialSite; }
            set
            {
                // Same rule as the other contact strings: a blank site value is dropped and the
                // old one kept.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    mOfficialSite = value;
                    RaisePropertyChanged("OfficialSite");
                }
            }
        }

        string mFeedbackContent = string.Empty;
        public string FeedbackContent 
        {
            get { return mFeedbackContent; }
            set 
            {
                // Unlike the contact strings, any value is stored, including null or empty, so the
                // feedback text can be cleared through this setter.
                mFeedbackContent = value;
                RaisePropertyChanged("FeedbackContent");
            } 
        }

        string mLogUploadProgress = string.Empty;
        public string LogUploadProgress 
        {
            get { return mLogUploadProgress; }
            set
            {
                // Takes any string, including empty, so the progress text can be reset.
                mLogUploadProgress = value;
                RaisePropertyChanged("LogUploadProgress");
            }
        }

        Visibility mCustomServiceGalvelioVisibility = Visibility.Visible;
        public Visibility CustomServiceGalvelioVisibility 
        {
            get { return mCustomServiceGalvelioVisibility; }
            set
            {
                mCustomServiceGalvelioVisibility = value;
                RaisePropertyChanged("CustomServiceGalvelioVisibility");
            }
        }

        /// <summary>
        /// No initializer here: default(Visibility) is Visibility.Visible, so No1InfoVisible,
        /// No2InfoVisible and No3InfoVisible all start visible like the initialized flags.
        /// </summary>
        Visibility no1InfoVisible;
        public Visibility No1InfoVisible
        {
            get { return no1InfoVisible; }
            set
            {
                no1InfoVisible = value;
                RaisePropertyChanged("No1InfoVisible");
            }
        }

        Visibility no2InfoVisible;
        public Visibility No2InfoVisible
        {
            get { return no2InfoVisible; }

            set
            {
                no2InfoVisible = value;
                RaisePropertyChanged("No2InfoVisible");
            }
        }

        Visibility no3InfoVisible;
        public Visibility No3InfoVisible
        {
            get { return no3InfoVisible; }
            set
            {
                no3InfoVisible = value;
                RaisePropertyChanged("No3InfoVisible");
            }
        }

        Visibility mOfficialSiteVisibility = Visibility.Visible;
        public Visibility OfficialSiteVisibility 
        {
            get { return mOfficialSiteVisibility; }
            set
            {
                mOfficialSiteVisibility = value;
                RaisePropertyChanged("OfficialSiteVisibility");
            }
        }

        Visibility mCustomeServicePhoneVisiBility = Visibility.Visible;
        public Visibility CustomeServicePhoneVisiBility 
        {
            get { return mCustomeServicePhoneVisiBility; }
            set
            {
                mCustomeServicePhoneVisiBility = value;
                // The notification name repeats the property's exact spelling; changing one
                // without the other would stop the view from updating.
                RaisePropertyChanged("CustomeServicePhoneVisiBility");
            } 
        }

        Visibility mQrCodeVisible = Visibility.Visible;
        public Visibility QRCodeVisible
        {
            get { return mQrCodeVisible; }
            set
            {
                mQrCodeVisible = value;
                RaisePropertyChanged("QRCodeVisible");
            }
        }

        /// <summary>
        /// The only visibility flag in this class that starts Collapsed; all the others start
        /// Visible.
        /// </summary>
        Visibility mFeedbackHintBdVisibility = Visibility.Collapsed;
        public Visibility FeedbackHintBdVisibility 
        {
            get { return mFeedbackHintBdVisibility; }
            set
            {
                mFeedbackHintBdVisibility = value;
                RaisePropertyChanged("FeedbackHintBdVisibility");
            }
        }

        Visibility mServiceInfoVisible = Visibility.Visible;
        public Visibility ServiceInfoVisible 
        {
            get { return mServiceInfoVisible; }
            set
            {
                mServiceInfoVisible = value;
                RaisePropertyChanged("ServiceInfoVisible");
            }
        }

    }
}
