/*
 * Wraps one Velopack UpdateManager with a simple web source. The source address comes from an
 * environment variable, or from a fixed default if the variable is unset. Callers check, then
 * download, then apply, and each step takes the UpdateInfo returned by CheckAsync.
 */
using Velopack;
using Velopack.Sources;

namespace Buchhaltung.App.Services;

/// <summary>
/// Kümmert sich um die automatischen Updates. Die eigentliche Versions-Logik steckt in Velopack;
/// hier liegt nur die Adresse, unter der die Installations-/Update-Dateien liegen.
/// </summary>
public sealed class UpdateService
{
    private const string DefaultUpdateUrl = "https://updates.example/releases";

    private readonly UpdateManager _manager;

    public UpdateService()
    {
        // The variable is read once per instance, so changing it later has no effect on an
        // existing service.
        var url = Environment.GetEnvironmentVariable("BUCHHALTUNG_UPDATE_URL") ?? DefaultUpdateUrl;
        UpdateUrl = url;
        _manager = new UpdateManager(new SimpleWebSource(url));
    }

    /// <summary>Ausgewertete Update-Quelle – die Anwendung kann diese Adresse anzeigen.</summary>
    public string UpdateUrl { get; }

    public bool IsInstalled => _manager.IsInstalled;

    public string CurrentVersion =>
        _manager.CurrentVersion?.ToString()
        ?? typeof(UpdateService).Assembly.GetName().Version?.ToString(3)
        ?? "unbekannt";

    public Task<UpdateInfo?> CheckAsync() => _manager.CheckForUpdatesAsync();

    public Task DownloadAsync(UpdateInfo update, Action<int>? progress = null) =>
        _manager.DownloadUpdatesAsync(update, progress);

    /// <summary>Installiert das heruntergeladene Update und startet die App neu.</summary>
    public void ApplyAndRestart(UpdateInfo update) => _manager.ApplyUpdatesAndRestart(update);
}
