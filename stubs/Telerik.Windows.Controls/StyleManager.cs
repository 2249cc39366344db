// Stand-in for the UI control suite's theme manager (not served by any registry). It only keeps
// the application theme that App sets; no control here reads it.
namespace Telerik.Windows.Controls;

public static class StyleManager
{
    public static object? ApplicationTheme { get; set; }
}

public class Windows8Theme
{
}
