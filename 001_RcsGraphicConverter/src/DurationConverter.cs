/*
 * Turns a whole number from 1 to 7 into one of seven fixed points, and any other number into an
 * eighth fallback point, for use as a position in the view; converting back is not supported.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RcsGraphic.Converter
{
    public class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Point position;
            // A null value becomes 0 and so takes the fallback, while text that is not a number
            // throws; a fractional value is rounded to the nearest integer first, with halves
            // going to the even one.
            int alarm = System.Convert.ToInt32(value);
            
            switch (alarm)
            {
                case 1:
                    position = new Point(6.33, 1.67);
                    break;
                case 2:
                    position = new Point(7.3, 4);
                    break;
                case 3:
                    position = new Point(6.33, 6.33);
                    break;
                case 4:
                    position = new Point(4, 7.3);
                    break;
                case 5:
                    position = new Point(1.67, 6.33);
                    break;
                case 6:
                    position = new Point(0.7, 4);
                    break;
                case 7:
                    position = new Point(1.67, 1.67);
                    break;
                // Zero, negatives and numbers above 7 all share this point.
                default:
                    position = new Point(4.57, 0.75);
                    break;
            }

            return position;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
