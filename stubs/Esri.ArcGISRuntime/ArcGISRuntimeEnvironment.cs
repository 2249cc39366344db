// Stand-in for the map runtime's ArcGISRuntimeEnvironment (not served by any registry).
// Only the licensing call that App makes is here. No key is taken as valid: the runtime stays
// unlicensed, and the call does not throw, since App does not check the result.
namespace Esri.ArcGISRuntime;

public static class ArcGISRuntimeEnvironment
{
    /// <summary>Always refuses the key and reports false (unlicensed).</summary>
    public static bool SetLicense(string licenseKey) => false;
}
