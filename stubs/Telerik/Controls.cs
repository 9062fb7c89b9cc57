/*
 * Stand-in for Telerik UI for WPF, which is commercial and not served here. It holds only the
 * members that Buchhaltung.App calls. The controls are WPF's own Button, ProgressBar and DataGrid,
 * which do the real work; the theme is a plain holder, since theming is rendering and is not
 * rebuilt. The real Telerik package replaces this project where its feed is at hand.
 */
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls;

/// <summary>Schaltfläche (WPF-Button).</summary>
public class RadButton : Button;

/// <summary>Fortschrittsbalken (WPF-ProgressBar).</summary>
public class RadProgressBar : ProgressBar;

/// <summary>Tabelle mit automatisch erzeugten Spalten (WPF-DataGrid).</summary>
public class RadGridView : DataGrid;

/// <summary>Theme „Windows 11“; nur ein Platzhalter ohne eigene Darstellung.</summary>
public class Windows11Theme;

/// <summary>Hält das anwendungsweite Theme.</summary>
public static class StyleManager
{
    public static Windows11Theme? ApplicationTheme { get; set; }
}
