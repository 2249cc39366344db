using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using RcsGisBase;

namespace RcsGraphic.Converter
{
    /// <summary>
    /// Vypočte odhdad doby dojezdu mezi aktuální polohou vozidla SIT a dalším navigačním bodem v závislosti na nastaveném EtaMode
    /// V první iteraci se konvertor spustí s nepřesnou hodnotou(vzdálenost se vypočte jako vzdušná čára), protože je i Router
    /// možná před svou první inicializací (načtení z DB nebo z URL).
    /// Při dotazu na vzdálenost (a případně čas) se evokuje nastavení TextBlocku s textem doby dojezdu z ViewModelu, abychom mohli
    /// provádět výpočet až ve sluci a sjednotili logiku výpočtu ETA. Následně dojde ke spuštění tohoto konvertoru s již navigačně 
    /// zpřesněnými daty.
    /// </summary>
    public class RoutingTimeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects exactly the routing service, the distance text and the target TextBlock, in that
        /// order; any mismatch yields an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() != 3)
            {
                return string.Empty;
            }

            IGisRouting? gisRouting = values[0] as IGisRouting;
            if (gisRouting == null)
            {
                return string.Empty;
            }

            // The distance must arrive as text, so a numeric binding source without a string
            // conversion gives an empty result.
            string? routingDistanceStr = values[1] as string;
            if (routingDistanceStr == null)
            {
                return string.Empty;
            }

            // The TextBlock is passed on so the routing service can set the refined travel time on
            // it itself.
            TextBlock? routingTimeTextBlock = values[2] as TextBlock;
            if (routingTimeTextBlock == null)
            {
                return string.Empty;
            }

            long distanceInMeters;
            // Whole meters only; a decimal or empty distance text fails parsing and shows nothing.
            if (long.TryParse(routingDistanceStr, out distanceInMeters))
            {
                // The first run may use a straight-line estimate while the router is not ready;
                // the later refined run replaces it.
                return gisRouting.CalculateRoutingTime(distanceInMeters, routingTimeTextBlock);
            }
            else
            {
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
