/*
 * Declares loading an incident's tooltip into a WPF Image by id.
 */
using System.Windows.Controls;

namespace RcsGisBase;

public interface IGisTooltip
{
    void GetIncidentTooltip(long incidentId, Image image);
}
