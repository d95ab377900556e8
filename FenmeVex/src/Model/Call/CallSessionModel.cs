/*
 * Holds the display state of a call window as properties that views bind to. The state covers
 * panel and title visibilities, call and recording timer texts, a screen list, a password-error
 * flag, a speaker column width, and nested translation and face-detection sub-models. Each setter
 * stores the value and then calls RaisePropertyChanged with the property's name as a string
 * literal. None of these members calls another, so the properties can be set in any order, and no
 * property depends on another.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using WinXYSDK;

namespace FenmeVex.Model.Call
{
    /// <summary>
    /// Bindable display state for an active call window.
    /// </summary>
    public class CallSessionModel : FenmeVex.View.XyObservableObject
    {
        Visibility mCallGridVisibility = Visibility.Visible;
        public Visibility CallGridVisibility
        {
            get
            {
                return mCallGridVisibility;
            }
            set
            {
                mCallGridVisibility = value;
                // The literal must match the property name exactly, or bound views stop updating
                // without any error. This setter raises on every assignment, even when the value
                // is unchanged.
                RaisePropertyChanged("CallGridVisibility");
            }
        }

        /// <summary>
        /// Starts visible, while GalvelioLiveTitleVisibility starts collapsed, so the ordinary call
        /// title shows first.
        /// </summary>
        Visibility mCallOnlyTitleVisibility = Visibility.Visible;
        public Visibility CallOnlyTitleVisibility
        {
            get { return mCallOnlyTitleVisibility; }
            set
            {
                mCallOnlyTitleVisibility = value;
                RaisePropertyChanged("CallOnlyTitleVisibility");
            }
        }

        /// <summary>
        /// Starts visible, like the call grid and the call-only title.
        /// </summary>
        Visibility mDeviceNoVisibility = Visibility.Visible;
        public Visibility DeviceNoVisibility 
        { 
            get 
            { 
                return mDeviceNoVisibility; 
            } 
            set
            {
                mDeviceNoVisibility = value;
                RaisePropertyChanged("DeviceNoVisibility");
            } 
        }

        /// <summary>
        /// Starts collapsed; showing it does not hide the call-only title, so both can be visible
        /// if only this one is set.
        /// </summary>
        Visibility mGalvelioLiveTitleVisibility = Visibility.Collapsed;
        public Visibility GalvelioLiveTitleVisibility
        {
            get { return mGalvelioLiveTitleVisibility; }
            set
            {
                mGalvelioLiveTitleVisibility = value;
                RaisePropertyChanged("GalvelioLiveTitleVisibility");
            }
        }

        /// <summary>
        /// No initializer, so it is null until first set, and a bound text block shows nothing.
        /// </summary>
        String mCallTimerTbText;
        public string CallTimerTbText
        {
            get
            {
                return mCallTimerTbText;
            }
            set
            {
                mCallTimerTbText = value;
                RaisePropertyChanged("CallTimerTbText");
            }
        }

        /// <summary>
        /// Like CallTimerTbText, it starts null; it is kept apart from the call timer text, so each
        /// is updated on its own.
        /// </summary>
        private string mRecordTimerTbText;
        public string RecordTimerTbText
        {
            get
            {
                return mRecordTimerTbText;
            }
            set
            {
                mRecordTimerTbText = value;
                RaisePropertyChanged("RecordTimerTbText");
            }
        }

        /// <summary>
        /// Starts collapsed, so the watermark appears only after it is set to Visible.
        /// </summary>
        Visibility mWatermarkLogoVisible = Visibility.Collapsed;
        public Visibility WatermarkLogoVisible
        {
            get
            {
                return mWatermarkLogoVisible;
            }
            set
            {
                mWatermarkLogoVisible = value;
                RaisePropertyChanged("WatermarkLogoVisible");
            }
        }

        /// <summary>
        /// Starts collapsed and is independent of RecordIconVisible, so the timer and the icon must
        /// each be set when recording starts or stops.
        /// </summary>
        Visibility spRecordTimerVisible = Visibility.Collapsed;
        public Visibility SpRecordTimerVisible
        {
            get { return spRecordTimerVisible; }
            set
            {
                spRecordTimerVisible = value;
                RaisePropertyChanged("SpRecordTimerVisible");
            }
        }

        /// <summary>
        /// No initializer, so it starts as Visibility.Visible, unlike the recording timer, which
        /// starts collapsed.
        /// </summary>
        Visibility recordIconVisible;
        public Visibility RecordIconVisible
        {
            get { return recordIconVisible; }

            set
            {
                recordIconVisible = value;
                RaisePropertyChanged("RecordIconVisible");
            }
        }

        /// <summary>
        /// Starting with an empty collection keeps bound lists non-null. Replacing the collection
        /// raises ScreenList, while adding to or removing from it relies on ObservableCollection's
        /// own notifications.
        /// </summary>
        ObservableCollection<ScreenInfo> mScreenList = new ObservableCollection<ScreenInfo>();
        public ObservableCollection<ScreenInfo> ScreenList
        {
            get { return mScreenList; }
            set
            {
                mScreenList = value;
                RaisePropertyChanged("ScreenList");
            }
        }

        /// <summary>
        /// Starts false, so the first assignment of false raises nothing.
        /// </summary>
        Boolean mPasswordError = false;
        public Boolean PasswordError
        {
            get { return mPasswordError; }
            set
            {
                // Only this property checks for equality, so setting the same value raises
                // nothing, and a handler cannot rely on a repeated assignment to retrigger.
                if (value != mPasswordError)
                {
                    mPasswordError = value;
                    RaisePropertyChanged("PasswordError");
                }
            }
        }

        /// <summary>
        /// Zero-width grid length so the speaker column is hidden until a size is set.
        /// </summary>
        GridLength mSpeakerValue = new GridLength(0);
        public GridLength SpeakerValue
        {
            get
            {
                return mSpeakerValue;
            }
            set
            {
                mSpeakerValue = value;
                RaisePropertyChanged("SpeakerValue");
            }
        }

        /// <summary>
        /// Starts visible, while MiniBarVisibility starts collapsed, so the full small window shows
        /// before the mini bar.
        /// </summary>
        Visibility mSmallWindowVisibility = Visibility.Visible;
        /// <summary>
        /// The property and its notification name use a lower-case w in "window", unlike the field,
        /// so binding paths must spell it SmallwindowVisibility.
        /// </summary>
        public Visibility SmallwindowVisibility
        {
            get
            {
                return mSmallWindowVisibility;
            }
            set
            {
                mSmallWindowVisibility = value;
                RaisePropertyChanged("SmallwindowVisibility");
            }
        }

        /// <summary>
        /// Starts collapsed and is not tied to SmallwindowVisibility, so switching between the two
        /// needs both setters.
        /// </summary>
        Visibility mMiniBarVisibility = Visibility.Collapsed;
        public Visibility MiniBarVisibility
        {
            get
            {
                return mMiniBarVisibility;
            }
            set
            {
                mMiniBarVisibility = value;
                RaisePropertyChanged("MiniBarVisibility");
            }
        }

        /// <summary>
        /// Sub-models start non-null, so nested bindings such as Translator members resolve before
        /// a call assigns them.
        /// </summary>
        TranslateLanguageModel mTransLanguageModel = new TranslateLanguageModel();
        public TranslateLanguageModel TransLanguageModel
        {
            get
            {
                return mTransLanguageModel;
            }
            set
            {
                mTransLanguageModel = value;
                RaisePropertyChanged("TransLanguageModel");
            }
        }

        /// <summary>
        /// Replacing the translator raises Translator once, and bindings then re-read every nested
        /// member from the new instance.
        /// </summary>
        TranslatorModel mTranslator = new TranslatorModel();
        public TranslatorModel Translator
        {
            get
            {
                return mTranslator;
            }
            set
            {
                mTranslator = value;
                RaisePropertyChanged("Translator");
            }
        }

        /// <summary>
        /// No initializer; the getter below creates the collection lazily.
        /// </summary>
        ObservableCollection<RequestSpeakInfo> mRequestSpeakInfos;
        public ObservableCollection<RequestSpeakInfo> RequestSpeakInfos
        {
            // Created on first read, so the getter never returns null unless null was just
            // assigned through the setter, which it then replaces with a new empty collection on
            // the next read.
            get { return mRequestSpeakInfos ?? (mRequestSpeakInfos = new ObservableCollection<RequestSpeakInfo>()); }
            set
            {
                // The collection is replaced by reference; items added to it later rely on
                // ObservableCollection's own notifications.
                mRequestSpeakInfos = value;
                RaisePropertyChanged("RequestSpeakInfos");
            }
        }

        /// <summary>
        /// Starts as a new instance, like the translation sub-models, so nested face-detection
        /// bindings resolve before any assignment.
        /// </summary>
        AiFaceDetectModel mAiFaceDecModel = new AiFaceDetectModel();
        public AiFaceDetectModel AiFaceDecModel 
        {
            get
            {
                return mAiFaceDecModel;
            }
            set
            {
                mAiFaceDecModel = value;
                RaisePropertyChanged("AiFaceDecModel");
            }
        }
    }
}
