/*
 * Exposes alarm plan items as an observable collection of untyped objects.
 */
using System.Collections.ObjectModel;

namespace RcsGisBase;

public interface IGisAlarmPlan
{
    ObservableCollection<object> AlarmPlanCollection { get; }
}
