/*
 * Base for view models that need change notification. Derived setters call SetValue, which
 * compares the old and new values with the type's default equality comparer and only assigns and
 * raises PropertyChanged when they differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DORDAVIO.ViewModel
{
    public class BaseViewModel:INotifyPropertyChanged
    {
        public BaseViewModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Because of CallerMemberName, a call with no arguments from inside a property setter
        /// reports that property's name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        protected void SetValue<T>(ref T backingField, T value,
    [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
                return;

            backingField = value;
            OnPropertyChanged(propertyName);
        }
    }
}
