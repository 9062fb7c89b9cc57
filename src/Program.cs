/*
 * Runs the Velopack hook before any WPF object exists. Then it creates App, loads its XAML through
 * InitializeComponent, which opens MainWindow through StartupUri, and runs the message loop.
 */
using System.Windows;
using Velopack;

namespace Buchhaltung.App;

/// <summary>
/// Einstiegspunkt: führt den Velopack-Hook aus, bevor die WPF-Anwendung startet,
/// damit Installations- und Update-Aufrufe von Velopack vor dem Öffnen eines Fensters behandelt werden.
/// </summary>
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        VelopackApp.Build().Run();

        var app = new App();
        app.InitializeComponent();
        app.Run();
    }
}
