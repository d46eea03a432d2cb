using System;
using System.ComponentModel;
using System.Reflection;
using Prism.Mvvm;

namespace UtilsLib.WPF
{
    public abstract class ViewModelBase : BindableBase
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Copies the source's property into this view model's property now and whenever the
        /// source raises its change, through converter when one is given. Where the source's
        /// property has a public setter, a change of this view model's property is written back,
        /// through backConverter when there is a converter.
        /// </summary>
        protected void BindProperties(INotifyPropertyChanged source, string sourceProperty, string targetProperty,
            Func<object, object> converter = null, Func<object, object> backConverter = null)
        {
            PropertyInfo from = source.GetType().GetProperty(sourceProperty, Members);
            PropertyInfo to = GetType().GetProperty(targetProperty, Members);
            bool copying = false;

            void Copy()
            {
                object value = from.GetValue(source);
                value = converter == null ? value : converter(value);
                Type type = Nullable.GetUnderlyingType(to.PropertyType) ?? to.PropertyType;
                copying = true;
                to.SetValue(this, value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type));
                RaisePropertyChanged(targetProperty);
                copying = false;
            }

            Copy();
            source.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == sourceProperty && !copying) Copy();
            };
            if (from.GetSetMethod() != null && (converter == null || backConverter != null))
            {
                PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName != targetProperty || copying) return;
                    object value = to.GetValue(this);
                    copying = true;
                    from.SetValue(source, backConverter == null ? value : backConverter(value));
                    copying = false;
                };
            }
        }
    }
}
