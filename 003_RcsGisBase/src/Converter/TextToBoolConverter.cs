/*
 * Turns a bound value into a bool for WPF bindings: non-blank text gives true, and the parameter
 * "False" inverts the result.
 */
using System.Globalization;
using System.Windows.Data;

namespace RcsGisBase.Converter;

public class TextToBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only the exact text "False" inverts; null counts as blank, so null with "False" gives
        // true.
        return parameter?.ToString() == "False"
            ? value == null || string.IsNullOrWhiteSpace(value.ToString())
            : value != null && !string.IsNullOrWhiteSpace(value.ToString());
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
