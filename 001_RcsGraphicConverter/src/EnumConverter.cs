using System.Globalization;
using System.Windows.Data;

namespace RcsGraphic.Converter
{
    ///Převodník enumu na jeho text a naopak, např: typ hromadného poplachu
    public class EnumConverter : IValueConverter
    {
        /// <summary>
        /// The enum type comes in as the converter parameter; without it, or with a null value,
        /// null is returned.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum enumValue = null;
            Type type = parameter as Type;
            if (type != null && value != null)
                enumValue = (Enum)Enum.Parse(type, value.ToString() ?? string.Empty);
            return enumValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object returnValue = null;

            // Starts from the default of a value type so the result is never null when no enum
            // type or no value is given.
            if (targetType.IsValueType)
                returnValue = Activator.CreateInstance(targetType);

            Type type = parameter as Type;

            // The parsed member is then changed to the target type, for example to its underlying
            // number.
            if (type != null && value != null)
                returnValue = System.Convert.ChangeType(Enum.Parse(type, value.ToString() ?? string.Empty), targetType);

            return returnValue;
        }
    }
}
