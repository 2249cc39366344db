/*
 * Reduces a list of nearby map features to a short badge text. Only the first bound value is read,
 * and it must be an ObservableCollection of FeatureInfo. Several features show their count, a
 * single feature shows a three-letter code for its layer, and an empty list or any other input
 * shows nothing; converting back is not supported.
 */
using GisPublicContracts.IntegrationDTOs.GeneralDTO;
using GisPublicContracts.IntegrationInterfaces;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RcsGraphic.Converter
{
    /// <summary>
    /// Převodník ObservableCollection<FeatureInfo> na indikátor:
    /// 1 - jeden objekt, jednotsa atd., nastavuje se do něj jaký fotreér se použije
    /// Při jednom objektu je to název vrstvy informací (OBJ, JPO)
    /// Při více záznamech je to počet záznamů
    /// </summary>
    public class NearFeatureInfoToIconConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = String.Empty;
            if (values.Count() > 0)
            {
                // Any other collection type, or null, leaves the result empty, just like an empty
                // list.
                ObservableCollection<FeatureInfo>? featuresInfo = values[0] as ObservableCollection<FeatureInfo>;
                if (featuresInfo != null)
                {
                    // Two or more features show only their number, so 3 features give "3" whatever
                    // their layers are.
                    if (featuresInfo.Count > 1)
                    {
                        returnValue = featuresInfo.Count.ToString();
                    }
                    else if (featuresInfo.Count == 1)
                    {

                        // With one feature its layer decides the code; a feature from the water
                        // source layer, for example, gives "ZPV".
                        IntegrationMapLayers type = (IntegrationMapLayers)featuresInfo[0].IntegrationMapLayerId;
                        switch (type)
                        {
                            case IntegrationMapLayers.MapZasahJendotka:
                                returnValue = "JPO";
                                break;
                            case IntegrationMapLayers.MapZasahObjekt:
                                returnValue = "OBJ";
                                break;
                            case IntegrationMapLayers.MapZasahTimedOpatreni:
                                returnValue = "TMI";
                                break;
                            case IntegrationMapLayers.MapZasahZdrojVody:
                                returnValue = "ZPV";
                                break;
                            case IntegrationMapLayers.MapZasahTabor:
                                returnValue = "TAB";
                                break;
                            // A single feature from a layer with no code still shows "1", matching
                            // the count text used for larger lists.
                            default:
                                returnValue = "1";
                                break;
                        }
                    }
                }
            }

            // Empty text is returned when no values are bound, when the first value is not the
            // expected collection, or when the collection has no items.
            return returnValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
