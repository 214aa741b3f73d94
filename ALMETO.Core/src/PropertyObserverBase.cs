/*
 * Holds the observed source only through a WeakReference and subscribes through WPF's
 * PropertyChangedEventManager. As a result, neither the observer nor the source keeps the other
 * alive. ReceiveWeakEvent passes each notification to one of two abstract methods that subclasses
 * implement.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ALMETO.Core
{
    public abstract class PropertyObserverBase : IWeakEventListener
    {
        private WeakReference _propertySourceRef;

        public PropertyObserverBase(INotifyPropertyChanged propertySource)
        {
            _propertySourceRef = new WeakReference(propertySource);
        }

        protected void AddListener(string propertyName)
        {
            var propertySource = GetPropertySource();
            // Once the source has been collected there is nothing to subscribe to, so the call
            // does nothing.
            if (propertySource != null)
            {
                PropertyChangedEventManager.AddListener(propertySource, this, propertyName);
            }
        }

        protected void RemoveListener(string propertyName)
        {
            var propertySource = GetPropertySource();
            if (propertySource != null)
            {
                PropertyChangedEventManager.RemoveListener(propertySource, this, propertyName);
            }
        }

        /// <summary>
        /// Returns null after the source has been collected, and also if Target cannot be cast.
        /// </summary>
        protected INotifyPropertyChanged GetPropertySource()
        {
            try
            {
                return (INotifyPropertyChanged)_propertySourceRef.Target;
            }
            catch
            {
                return null;
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                string propertyName = ((PropertyChangedEventArgs) e).PropertyName;
                // A null or empty property name means that all properties changed, following the
                // INotifyPropertyChanged convention.
                if (string.IsNullOrEmpty(propertyName))
                    return OnAllPropertiesChanged();
                return OnPropertyChanged(propertyName);
            }
            // Returning false tells the weak event system that an event from any other manager was
            // not handled.
            return false;
        }

        protected abstract bool OnPropertyChanged(string propertyName);

        protected abstract bool OnAllPropertiesChanged();
    }
}
