/*
 * Bindable results of a network test: a completion flag, the latest result and exception objects
 * from WinXYSDK, received and sent result lists, and the current server route text. Each property
 * setter stores the value and calls RaisePropertyChanged with its own name; none checks for null
 * or for an unchanged value.
 */
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using WinXYSDK;

namespace FenmeVex.Model.Main
{
    public class NetTestDataModel : FenmeVex.View.XyObservableObject
    {
        bool mNetTestCompleted = false;
        public bool NetTestCompleted
        {
            get { return mNetTestCompleted; }
            set
            {
                mNetTestCompleted = value;
                RaisePropertyChanged("NetTestCompleted");
            }
        }

        BwTestResultManaged mNetTestResult = new BwTestResultManaged();
        public BwTestResultManaged NetTestResult
        {
            get { return mNetTestResult; }
            set
            {
                mNetTestResult = value;
                RaisePropertyChanged("NetTestResult");
            }
        }
        /// <summary>
        /// A plain public field, not a property: changing it raises no notification, so bindings on
        /// it do not refresh.
        /// </summary>
        public int NetTestResultCount = 0;
        BwTestExceptionManaged mNetTestException = new BwTestExceptionManaged();
        public BwTestExceptionManaged NetTestException
        {
            get { return mNetTestException; }
            set
            {
                mNetTestException = value;
                RaisePropertyChanged("NetTestException");
            }
        }

        /// <summary>
        /// Adding or removing items raises the collection's own change events; only assigning a new
        /// collection through the setter raises NetTestRecvList.
        /// </summary>
        ObservableCollection<NetTestResult> mNetTestRecvList = new ObservableCollection<NetTestResult>();
        public ObservableCollection<NetTestResult> NetTestRecvList
        {
            get { return mNetTestRecvList; }
            set
            {
                mNetTestRecvList = value;
                RaisePropertyChanged("NetTestRecvList");
            }
        }
        /// <summary>
        /// Kept separate from the receive list; this class never links the two collections.
        /// </summary>
        ObservableCollection<NetTestResult> mNetTestSendList = new ObservableCollection<NetTestResult>();
        public ObservableCollection<NetTestResult> NetTestSendList
        {
            get { return mNetTestSendList; }
            set
            {
                mNetTestSendList = value;
                RaisePropertyChanged("NetTestSendList");
            }
        }

        string mCurrentServerRoute = "";

        public string CurrentServerRoute
        {
            get { return mCurrentServerRoute; }
            set
            {
                mCurrentServerRoute = value;
                RaisePropertyChanged("CurrentServerRoute");
            }
        }
    }
}
