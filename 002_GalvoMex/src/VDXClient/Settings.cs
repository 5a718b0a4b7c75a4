/*
 * Holds a single process-wide instance with two boolean settings, each bindable in both
 * directions. The instance is created by the static initializer, and the private constructor
 * prevents any other instance. Each setter does nothing when the value is unchanged; otherwise it
 * stores the new value and raises PropertyChanged with the property's name.
 */
using System.ComponentModel;
using GalvoMex;
using ELROVAN.OperatingSystem.DriveManagement;

namespace VDXClient
{
    /// <summary>
    /// A singleton to track our configuration settings and start them clean
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        // the only instance
        private static Settings _instance = new Settings();
        private bool _debugMode = false;

        private Settings()
        {
        }


        public static Settings Instance { get { return _instance; } }

        
        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.TwoWay)]
        public bool DebugMode
        {
            get { return _debugMode; }
            // Checking for a real change first keeps bound controls from receiving notifications
            // when nothing is different.
            set { if (value != _debugMode){ 
                bool oldValue = _debugMode; _debugMode = value;  OnNotifyPropertyChanged("DebugMode", oldValue, _debugMode);} 
            }
        }

        private bool _useBitmaps;
        
        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.TwoWay)]
        public bool UseBitmaps
        {
            get { return _useBitmaps; }
            // Behaves the same way as DebugMode: an unchanged value is not stored again and raises
            // no notification.
            set { if (value != _useBitmaps){ 
                bool oldValue = _useBitmaps; _useBitmaps = value;  OnNotifyPropertyChanged("UseBitmaps", oldValue, _useBitmaps);} 
            }
        }


        #region INotifyPropertyChanged Members
        /// <summary>
        /// Only the property name reaches subscribers; oldValue and newValue are not passed on.
        /// </summary>
        protected void OnNotifyPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // Copying the delegate into a local first means a handler removed after the null check
            // cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

    }

}
