/*
 * Builds a one-line description of a nearby map feature: a prefix naming the feature's layer, then
 * the feature's own text, then its distance in meters when one is given. Any value that is not a
 * FeatureInfo, null included, gives an empty string; converting back is not supported.
 */
using GisPublicContracts.IntegrationDTOs.GeneralDTO;
using GisPublicContracts.IntegrationInterfaces;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace RcsGraphic.Converter
{
    /// <summary>
    /// Převodník NearFeatureInfo na textovou informaci
    /// s uvedením vrstvy ve které se objekt nachází
    /// a vzdálenosti od souřadnic, které byly předány do mapy a informaci používá
    /// </summary>
    public class NearFeatureInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder returnString = new StringBuilder();
            FeatureInfo? featureInfo = value as FeatureInfo;
            if (featureInfo != null)
            {
                // The numeric layer id is cast to the layer enum, so an id without a case below
                // adds no prefix and the text starts directly with the feature's own text.
                IntegrationMapLayers type = (IntegrationMapLayers)featureInfo.IntegrationMapLayerId;
                switch (type)
                {
                    case IntegrationMapLayers.MapZasahJendotka:
                        returnString.Append("Jednotka - ");
                        break;
                    case IntegrationMapLayers.MapZasahObjekt:
                        returnString.Append("Objekt - ");
                        break;
                    case IntegrationMapLayers.MapZasahTimedOpatreni:
                        returnString.Append("Termínované opatření - ");
                        break;
                    case IntegrationMapLayers.MapZasahZdrojVody:
                        returnString.Append("Zdroj požární vody - ");
                        break;
                    case IntegrationMapLayers.MapZasahTabor:
                        returnString.Append("Tábor - ");
                        break;
                }
                returnString.Append(featureInfo.Info);
                // The distance is added only when its flag is set; a feature in the object layer
                // with text "A" and distance 120 gives "Objekt - A (120 metrů)".
                if (featureInfo.DistanceSpecified)
                {
                    returnString.Append(" (" + featureInfo.Distance.ToString() + " metrů)");
                }
            }
            // The result is always a string, empty when no FeatureInfo came in.
            return returnString.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
