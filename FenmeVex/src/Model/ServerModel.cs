/*
 * Two bindable models for settings screens. ServerModel holds the server name, host and HTTP/HTTPS
 * ports as strings, the CustomServer entries offered for selection, and visibility, read-only and
 * hint values for the server form; choosing an entry through SelectedCustomServer copies its
 * fields into the string properties. SettingGeneralModel, marked Obsolete, carries email-related
 * visibility flags and derives a text box width from one of them. Every setter stores the value
 * and calls RaisePropertyChanged with the property's own name, without comparing against the old
 * value.
 */
using System;
using GalaSoft.MvvmLight;
using log4net;
using FenmeVex.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using VellaLix;
using VellaLix.Utils;
using FenmeVex.View.Utils;

namespace FenmeVex.Model
{
    public class ServerModel : ObservableObject
    {
        String serverName;
        public String ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;
                RaisePropertyChanged("ServerName");
            }
        }

        String serverHost;
        public String ServerHost
        {
            get
            {
                return serverHost;
            }
            set
            {
                serverHost = value;
                RaisePropertyChanged("ServerHost");
            }
        }
        /// <summary>
        /// Ports are held as text; nothing here checks that the string is numeric.
        /// </summary>
        String serverHttpPort;
        public String ServerHttpPort
        {
            get
            {
                return serverHttpPort;
            }
            set
            {
                serverHttpPort = value;
                RaisePropertyChanged("ServerHttpPort");
            }
        }
        String serverHttpsPort;
        public String ServerHttpsPort
        {
            get
            {
                return serverHttpsPort;
            }
            set
            {
                serverHttpsPort = value;
                RaisePropertyChanged("ServerHttpsPort");
            }
        }
        Visibility mServerPortVisibility = Visibility.Visible;
        public Visibility ServerPortVisibility
        {
            get
            {
                return mServerPortVisibility;
            }
            set
            {
                mServerPortVisibility = value;
                RaisePropertyChanged("ServerPortVisibility");
            }
        }
        /// <summary>
        /// Null until the first non-null assignment, and it does not reflect later edits made
        /// directly to ServerHost or the other copied strings.
        /// </summary>
        CustomServer selectedCustomServer;
        public CustomServer SelectedCustomServer
        {
            get
            {
                return selectedCustomServer;
            }
            set
            {
                // A null selection is ignored entirely: the previous selection and the copied
                // host, name and ports stay as they were, and no notification is raised.
                if (value != null)
                {
                    selectedCustomServer = value;
                    // Each copy goes through the property setter, so ServerHost, ServerName,
                    // ServerHttpPort and ServerHttpsPort each raise their own notification before
                    // SelectedCustomServer does, and handlers of that last notification already
                    // see the new values. Ports are turned into text with ToString, so an HttpPort
                    // of 8080 becomes "8080".
                    ServerHost = value.Host;
                    ServerName = value.Name;
                    ServerHttpPort = value.HttpPort.ToString();
                    ServerHttpsPort = value.HttpsPort.ToString();
                    RaisePropertyChanged("SelectedCustomServer");
                }
            }
        }

        /// <summary>
        /// Defaults to "Name", the same CustomServer member the selection setter copies into
        /// ServerName.
        /// </summary>
        string serversDisplayPath = "Name";
        public string ServersDisplayPath
        {
            get
            {
                return serversDisplayPath;
            }
            set
            {
                serversDisplayPath = value;
                RaisePropertyChanged("ServersDisplayPath");
            }
        }
        /// <summary>
        /// Replacing the collection raises AvailableServers; adding or removing items only raises
        /// the collection's own change events.
        /// </summary>
        ObservableCollection<CustomServer> availableServers = new ObservableCollection<CustomServer>();
        public ObservableCollection<CustomServer> AvailableServers
        {
            get
            {
                return availableServers;
            }
            set
            {
                availableServers = value;
                RaisePropertyChanged("AvailableServers");
            }
        }



        /// <summary>
        /// Starts Collapsed while SelectHostVisibility starts Visible; the two setters are
        /// independent, so switching between them means setting both.
        /// </summary>
        Visibility editableHostVisibility = Visibility.Collapsed;
        public Visibility EditableHostVisibility
        {
            get
            {
                return editableHostVisibility;
            }
            set
            {
                editableHostVisibility = value;
                RaisePropertyChanged("EditableHostVisibility");
            }
        }
        Visibility selectHostVisibility = Visibility.Visible;
        public Visibility SelectHostVisibility
        {
            get
            {
                return selectHostVisibility;
            }
            set
            {
                selectHostVisibility = value;
                RaisePropertyChanged("SelectHostVisibility");
            }
        }
        bool isServerPortReadOnly;
        public bool IsServerPortReadOnly
        {
            get
            {
                return isServerPortReadOnly;
            }
            set
            {
                isServerPortReadOnly = value;
                RaisePropertyChanged("IsServerPortReadOnly");
            }
        }

        string mServerHint;
        public string ServerHint
        {
            get
            {
                return mServerHint;
            }
            set
            {
                mServerHint = value;
                RaisePropertyChanged("ServerHint");
            }
        }

        Visibility mResetBtnVisibility = Visibility.Visible;
        public Visibility ResetBtnVisibility
        {
            get
            {
                return mResetBtnVisibility;
            }
            set
            {
                mResetBtnVisibility = value;
                RaisePropertyChanged("ResetBtnVisibility");
            }
        }

        bool mIsServerConnected;
        public bool IsServerConnected 
        {
            get
            {
                return mIsServerConnected;
            }
            set
            {
                mIsServerConnected = value;
                RaisePropertyChanged("IsServerConnected");
            }
        }

        /// <summary>
        /// The hint text is fetched from resources once, when the model is constructed; it is not
        /// looked up again unless the setter assigns a new string.
        /// </summary>
        string mServerAddressHint = Res.GetString("setServerAddressHint");
        public string ServerAddressHint
        {
            get { return mServerAddressHint; }
            set
            {
                mServerAddressHint = value;
                RaisePropertyChanged("ServerAddressHint");
            }
        }

        Visibility mServerValidateVisibility = Visibility.Collapsed;
        public Visibility ServerValidateVisibility
        {
            get 
            {
                return mServerValidateVisibility;
            }
            set
            {
                mServerValidateVisibility = value;
                RaisePropertyChanged("ServerValidateVisibility");
            }
        }
    }

    /// <summary>
    /// The Obsolete attribute carries no message, so every reference to this class produces a
    /// compiler warning.
    /// </summary>
    [Obsolete]
    public class SettingGeneralModel : FenmeVex.View.XyObservableObject
    {
        private ILog mlog = LogManager.GetLogger(typeof(SettingGeneralModel).Name);

        Visibility emailInfoVisible = Visibility.Visible;
        public Visibility EmailInfoVisible
        {
            get { return emailInfoVisible; }

            set
            {
                emailInfoVisible = value;
                RaisePropertyChanged("EmailInfoVisible");
            }
        }
        Visibility emailOperateVisible = Visibility.Visible;
        public Visibility EmailOperateVisible
        {
            get { return emailOperateVisible; }

            set
            {
                emailOperateVisible = value;
                // Width follows the flag: Collapsed gives 624, while Visible or Hidden gives 514,
                // the field's initial value; EmailTbWidth raises its notification before
                // EmailOperateVisible does.
                EmailTbWidth = emailOperateVisible == Visibility.Collapsed ? 624 : 514;
                RaisePropertyChanged("EmailOperateVisible");
            }
        }

        /// <summary>
        /// Can be set directly, but the next assignment to EmailOperateVisible overwrites it with
        /// 624 or 514.
        /// </summary>
        double mEmailTbWidth = 514;
        public double EmailTbWidth
        {
            get { return mEmailTbWidth; }
            set
            {
                mEmailTbWidth = value;
                RaisePropertyChanged("EmailTbWidth");
            }
        }

        /// <summary>
        /// Starts Collapsed, unlike the other two email flags, which start Visible.
        /// </summary>
        Visibility emailVerifyVisible = Visibility.Collapsed;
        public Visibility EmailVerifyVisible
        {
            get { return emailVerifyVisible; }

            set
            {
                emailVerifyVisible = value;
                RaisePropertyChanged("EmailVerifyVisible");
            }
        }
    }
}
