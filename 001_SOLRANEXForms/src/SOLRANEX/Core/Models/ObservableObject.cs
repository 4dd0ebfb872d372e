using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SOLRANEX.Core.Models
{
    /// <summary>
    /// Base of bindable objects: SetProperty stores a value and raises PropertyChanged only when
    /// the value changes.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value differs; returns whether it did.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, propertyName, (Action)null);
        }

        /// <summary>
        /// As SetProperty, then runs <paramref name="onChanged"/> when the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, propertyName, onChanged);
        }

        /// <summary>
        /// As SetProperty, then runs <paramref name="onChanged"/> when the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName, Action onChanged)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises PropertyChanged for <paramref name="propertyName"/>.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
