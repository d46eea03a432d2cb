using System;
using System.ComponentModel;
using System.Globalization;

namespace FenvoTor.ServiceOperationContract.Licensing
{
    /// <summary>
    /// CommandInfo is a dictionary key in the stored licence cache: written as its ToString and
    /// read back through its string constructor.
    /// </summary>
    class CommandInfoTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string text ? new CommandInfo(text) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is CommandInfo info ? info.ToString() : base.ConvertTo(context, culture, value, destinationType);
    }
}
