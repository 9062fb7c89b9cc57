/*
 * Sets up the main window with German cell formatting, a read-only grid of sample postings, the
 * version line and the update flow. CheckForUpdatesAsync serves both the silent startup check and
 * the interactive button click. It goes through UpdateService to check, download and optionally
 * apply. The button stays disabled while a flow runs, so two flows cannot be started from the UI
 * at once.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using Buchhaltung.App.Models;
using Buchhaltung.App.Services;
using Velopack;

namespace Buchhaltung.App;

/// <summary>
/// Hauptfenster: zeigt die Buchungstabelle und prüft auf Updates.
/// </summary>
public partial class MainWindow : Window
{
    private readonly UpdateService _updates = new();

    public MainWindow()
    {
        // Währungs-/Datumsformatierung in den Zellen auf Deutsch (Komma-Dezimaltrennzeichen etc.),
        // unabhängig von der Sprache des Windows-Benutzerkontos.
        Language = XmlLanguage.GetLanguage(CultureInfo.GetCultureInfo("de-DE").IetfLanguageTag);
        InitializeComponent();

        // Without an installation the version comes from the assembly, and the note tells the user
        // the update button will only report that updates are unavailable.
        VersionText.Text = $"Version {_updates.CurrentVersion}" +
                           (_updates.IsInstalled ? "" : " (nicht installiert – Updates deaktiviert)");

        Grid.ItemsSource = BeispielBuchungen();

        // The startup check runs only when the app is installed, so the "installed version only"
        // status message never appears at launch.
        Loaded += async (_, _) =>
        {
            if (_updates.IsInstalled)
                await CheckForUpdatesAsync(silent: true);
        };
    }

    /// <summary>
    /// Failures during check, download or apply are caught inside CheckForUpdatesAsync, so they are
    /// not raised from this async void handler.
    /// </summary>
    private async void UpdateButton_Click(object sender, RoutedEventArgs e) =>
        await CheckForUpdatesAsync(silent: false);

    /// <param name="silent">Beim Start: ohne Rückfrage herunterladen, aber nicht sofort installieren.</param>
    private async Task CheckForUpdatesAsync(bool silent)
    {
        if (!_updates.IsInstalled)
        {
            StatusText.Text = "Updates funktionieren nur in der installierten Version (Setup.exe aus dem Release-Ordner).";
            return;
        }

        // Re-enabled in the finally block, so it also comes back after an early return or an
        // exception.
        UpdateButton.IsEnabled = false;
        try
        {
            StatusText.Text = $"Suche Updates auf {_updates.UpdateUrl} …";
            var update = await _updates.CheckAsync();
            // A null result means the source offers nothing newer than the running version.
            if (update is null)
            {
                StatusText.Text = "Die App ist aktuell.";
                return;
            }

            var neu = update.TargetFullRelease.Version;
            // The prompt is skipped when silent is true, so at startup the download starts without
            // asking.
            var ok = silent || MessageBox.Show(this,
                $"Version {neu} ist verfügbar. Jetzt herunterladen und neu starten?",
                "Update verfügbar",
                MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes;
            if (!ok)
            {
                StatusText.Text = $"Update auf {neu} übersprungen.";
                return;
            }

            Progress.Visibility = Visibility.Visible;
            // UI changes go through Dispatcher.Invoke whatever thread calls back. The reported
            // percentage, such as 42, fits the bar's range of 0 to 100.
            await _updates.DownloadAsync(update, p => Dispatcher.Invoke(() =>
            {
                Progress.Value = p;
                StatusText.Text = $"Lade Version {neu} … {p} %";
            }));

            // The startup path stops after the download. Only the button path applies the update
            // and restarts.
            if (silent)
            {
                StatusText.Text = $"Version {neu} wurde geladen und wird beim nächsten Start installiert. " +
                                  "Klick auf „Nach Updates suchen“ installiert sofort.";
            }
            else
            {
                _updates.ApplyAndRestart(update);
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is shown, and the grid is left unchanged.
            StatusText.Text = "Update-Prüfung fehlgeschlagen: " + ex.Message;
        }
        finally
        {
            // Runs on every exit path, including the early returns for "no update" and a declined
            // prompt.
            Progress.Visibility = Visibility.Collapsed;
            UpdateButton.IsEnabled = true;
        }
    }

    /// <summary>Ein paar Beispielzeilen zum Vorzeigen.</summary>
    private static List<Buchung> BeispielBuchungen() =>
    [
        new Buchung(new DateTime(2026, 11, 2), "RE-1001", "1200", "8400", "Ausgangsrechnung Kunde A", 1190.00m),
        new Buchung(new DateTime(2026, 11, 4), "ER-0457", "4930", "1200", "Büromaterial", -84.30m),
        new Buchung(new DateTime(2026, 11, 7), "ER-0458", "4210", "1200", "Miete November", -950.00m),
        new Buchung(new DateTime(2026, 11, 12), "RE-1002", "1200", "8400", "Ausgangsrechnung Kunde B", 2380.00m),
        new Buchung(new DateTime(2026, 11, 15), "ER-0459", "4806", "1200", "Software-Abo", -59.90m),
    ];
}
