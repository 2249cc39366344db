/*
 * Declares a routing-time calculation for a vehicle id, returning a string.
 */
using System.Windows.Controls;

namespace RcsGisBase;

public interface IGisRouting
{
    string CalculateRoutingTime(long vehicleId, TextBlock textBlock);
}
