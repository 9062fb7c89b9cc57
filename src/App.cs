/*
 * Sets the Telerik theme in the application constructor, before any window or Telerik control is
 * created, so every control starts with it.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace Buchhaltung.App;

/// <summary>
/// Anwendung: setzt das Telerik-Theme und öffnet das Hauptfenster.
/// </summary>
public partial class App : Application
{
    public App()
    {
        // Modernes, flaches Erscheinungsbild über das Telerik-Theme "Windows 11".
        StyleManager.ApplicationTheme = new Windows11Theme();
    }
}
