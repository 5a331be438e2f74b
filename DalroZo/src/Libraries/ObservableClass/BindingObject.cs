/*
 * Wraps one value of type T so that it raises PropertyChanged for "Object", and carries a ready
 * WPF Binding whose source is the wrapper itself. A control bound with Binding therefore follows
 * later assignments to Object. The constructors store the first value straight into the field
 * without raising anything, then build the Binding. The Object setter raises a change only when
 * the new value differs. GetBinding and the property-name constructor check a member name of T by
 * reflection before building a path into the wrapped value.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace DalroZo.Libraries.ObservableClass
{
    public class BindingObject<T> : System.ComponentModel.INotifyPropertyChanged
    {
        private T _object;

        public T Object
        {
            get { return _object; }
            // Example with strings: when the value is "a", assigning "a" raises nothing, and
            // assigning "b" stores it and raises one "Object" notification.
            set
            {
                // While the value is null, only a non-null assignment is a change to raise.
                if (_object == null)
                {
                    _object = value;
                    if (value != null)
                        this.OnPropertyChanged("Object");
                }
                else if (!this._object.Equals(value)) // to property raise the notification
                {
                    this._object = value;
                    this.OnPropertyChanged("Object");
                }
            }
        }
        public Binding Binding;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local before the null check stops a handler removed on
            // another thread from being invoked as null.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        public BindingObject()
        {
            Binding = new Binding("Object");
            Binding.Source = this;
        }
        public BindingObject(T obj)
        {
            this._object = obj;
            Binding = new Binding("Object");
            Binding.Source = this;
        }

        public BindingObject(T obj, BindingMode bindingMode)
        {
            this._object = obj;
            Binding = new Binding("Object");
            Binding.Mode = bindingMode;
            Binding.Source = this;
        }
        public BindingObject(T obj, BindingMode bindingMode, IValueConverter converter)
        {
            this._object = obj;
            Binding = new Binding("Object");
            Binding.Mode = bindingMode;
            Binding.Converter = converter;
            Binding.Source = this;
        }
        /// <summary>
        /// The path "Object." plus the name binds to that member of the wrapped value. GetProperty
        /// looks only at public properties of the declared type T, so a property that exists only
        /// on a runtime subtype is rejected.
        /// </summary>
        public BindingObject(T obj,string property)
        {
            // Get the Type reflection type
            PropertyInfo prop = typeof(T).GetProperty(property);

            if (prop == null)
            {
                // Property doesn't exist, throw an exception
                throw new ArgumentException($"The type T must have a property named '{property}'.");
            }

            this._object = obj;
            Binding = new Binding("Object."+property);
            Binding.Source = this;
        }

        public Binding GetBinding(string propertyname)
        {
            // Get the Type reflection type
            PropertyInfo prop = typeof(T).GetProperty(propertyname);

            if (prop == null)
            {
                // Property doesn't exist, throw an exception
                throw new ArgumentException($"The type T must have a property named '{propertyname}'.");
            }
            // Each call returns a new Binding with the default mode and no converter, separate
            // from the Binding field.
            Binding newBinding = new Binding("Object." + propertyname);
            newBinding.Source = this;
            return newBinding;
        }


    }
}
