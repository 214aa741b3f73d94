/*
 * Base class for property-change notification. It gives subclasses a PropertyNotifier bound to
 * RaisePropertyChanged, so a setter can call SetAndRaiseIfNecessary(ref field, value) and
 * CallerMemberName fills in the property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MVVMHelpers
{
    public class PropertyNotificationObject : INotifyPropertyChanged
    {
        public PropertyNotificationObject()
        {
            PropertyNotifier = new PropertyNotifier(RaisePropertyChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected PropertyNotifier PropertyNotifier { get; private set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps it from becoming null if the last handler
            // unsubscribes between the test and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class PropertyNotifier
    {
        private readonly Action<string> _raisePropertyChanged;

        public PropertyNotifier(Action<string> raisePropertyChanged)
        {
            _raisePropertyChanged = raisePropertyChanged;
        }

        /// <summary>
        /// Atribui o valor ao campo e notifica a propriedade que chama só quando o valor muda.
        /// </summary>
        public void SetAndRaiseIfNecessary<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equality uses EqualityComparer<T>.Default, so IEquatable<T> is used when T has it.
            // An equal value, including null against null, leaves the field alone and raises
            // nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // Raised after the assignment, so handlers read the new value.
            _raisePropertyChanged(propertyName);
        }
    }
}
