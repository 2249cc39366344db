using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace RcsGraphic.Converter
{
    /// <summary>
    /// Převodník limitů ovladačů 
    /// Převádí hodnotu na základě hledaného intervalu v parametru převodníku
    /// V parametru převodníku se vyplňuje range ve formátu:
    /// intervalStart, valueIfNotInInterval, valueIfInInterval
    /// Je to proto, že převodník je snadno použitelný v XAML jako klasický StaticResource
    /// </summary>
    public class LimitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double doubleValue = System.Convert.ToDouble(value);


            if (parameter is string parameterText)
            {
                // Parameter "5,0.3,1" with value 5 gives 0.3 because the start is inclusive on the
                // out-of-range side; value 6 gives 1.
                string[] parameterValues = parameterText.Split(',');
                if (parameterValues.Count() > 0)
                {
                    // The parameter parts are parsed with the invariant culture, so decimals in
                    // the XAML must use a dot.
                    if (doubleValue <= double.Parse(parameterValues[0], CultureInfo.InvariantCulture))
                    {
                        // Ve špatném rozmezí
                        if (parameterValues.Count() > 1)
                        {
                            // Specifikována návratová hodnota při nevyhovujícím rozmezí
                            doubleValue = double.Parse(parameterValues[1], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Fallback when only the threshold is given.
                            doubleValue = 0.0;
                        }
                    }
                    else
                    {
                        // Ve správném rozmezí
                        if (parameterValues.Count() > 2)
                        {
                            // Specifikována návratová hodnota při vyhovujícím rozmezí
                            doubleValue = double.Parse(parameterValues[2], CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Fallback when no in-range value is given.
                            doubleValue = 1.0;
                        }
                    }
                }
            }
            // A non-string or missing parameter leaves the value unchanged, only converted to the
            // target type.
            return System.Convert.ChangeType(doubleValue, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
