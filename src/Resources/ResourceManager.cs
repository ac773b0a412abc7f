using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace RegistryEditor.Resources
{
    /// <summary>
    ///   This ResourceManager wraps the Resources class to make it
    ///   bindable.
    /// </summary>
    public class ResourceManager : INotifyPropertyChanged
    {
        /// <summary>
        /// The instance constructor and the static field initializer each create a Resources
        /// object. Every instance returns the static one.
        /// </summary>
        public ResourceManager()
        {
            resources = new Resources();
        }

        /// <summary>
        ///   Provides access to the Resources object from the designer
        /// </summary>
        public Resources Resources
        {
            get { return resources; }
        }

        /// <summary>
        ///   Determines that the Resource should be refreshed
        /// </summary>
        public void ResetResources()
        {
            // Raising a change for "Resources" makes bindings read every string again, for example
            // after the UI language changes. The object itself is not replaced.
            NotifyPropertyChanged("Resources");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        static private Resources resources = new Resources();
    }
}
