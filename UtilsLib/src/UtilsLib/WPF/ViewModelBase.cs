using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Prism.Mvvm;

namespace UtilsLib.WPF
{
    public abstract class ViewModelBase : BindableBase
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly Dictionary<string, Action> unbinders = new Dictionary<string, Action>();

        /// <summary>
        /// Copies the source's property into this view model's property now and whenever the
        /// source raises its change or, where the property holds a binding list, the list changes,
        /// through converter when one is given. Where the source's property has a public setter,
        /// a change of this view model's property is written back, through backConverter when
        /// there is a converter. Binding a target property again replaces its earlier binding.
        /// </summary>
        protected void BindProperties(INotifyPropertyChanged source, string sourceProperty, string targetProperty,
            Func<object, object> converter = null, Func<object, object> backConverter = null)
        {
            PropertyInfo from = source.GetType().GetProperty(sourceProperty, Members);
            PropertyInfo to = GetType().GetProperty(targetProperty, Members);
            bool copying = false;
            if (unbinders.TryGetValue(targetProperty, out Action unbind)) unbind();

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
            PropertyChangedEventHandler fromSource = (sender, args) =>
            {
                if (args.PropertyName == sourceProperty && !copying) Copy();
            };
            ListChangedEventHandler fromList = (sender, args) => Copy();
            PropertyChangedEventHandler toSource = (sender, args) =>
            {
                if (args.PropertyName != targetProperty || copying) return;
                object value = to.GetValue(this);
                copying = true;
                from.SetValue(source, backConverter == null ? value : backConverter(value));
                copying = false;
            };
            IBindingList list = from.GetValue(source) as IBindingList;
            source.PropertyChanged += fromSource;
            if (list != null) list.ListChanged += fromList;
            if (from.GetSetMethod() != null && (converter == null || backConverter != null)) PropertyChanged += toSource;
            unbinders[targetProperty] = () =>
            {
                source.PropertyChanged -= fromSource;
                if (list != null) list.ListChanged -= fromList;
                PropertyChanged -= toSource;
            };
        }
    }
}
