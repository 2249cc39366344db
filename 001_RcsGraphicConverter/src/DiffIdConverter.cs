/*
 * Yields true when the two bound values differ by their text, and false otherwise; converting back
 * is not supported.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace RcsGraphic.Converter
{
    public class DiffIdConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both null gives false and one null gives true; otherwise only differing ToString
            // texts count, so 5 and "5" match. A wrong count or unset value gives false.
            if (values.Count() == 2 && values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
                return values[0] == null && values[1] != null || values[0] != null && values[1] == null || values[0] != null && values[1] != null && !values[0].ToString().Equals(values[1].ToString());

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
