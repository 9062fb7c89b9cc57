/*
 * Runs the update jobs through UpdateService and the real Velopack. Velopack's TestVelopackLocator
 * stands in for an installed copy, and a feed served on 127.0.0.1 stands in for the update server.
 * The locator and the environment variable are process-wide, so the tests stay in one class and
 * run in sequence.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Buchhaltung.App.Services;
using Velopack;
using Velopack.Locators;

namespace Buchhaltung.App.Tests;

public sealed class UpdateServiceTests : IDisposable
{
    private const string UrlVariable = "BUCHHALTUNG_UPDATE_URL";
    private const string AppId = "Buchhaltung";

    private readonly string? _savedUrl = Environment.GetEnvironmentVariable(UrlVariable);
    private readonly string _dir = Directory.CreateTempSubdirectory("buchhaltung-tests-").FullName;

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(UrlVariable, _savedUrl);
        Directory.Delete(_dir, recursive: true);
    }

    [Fact]
    public void NotInstalled_ShowsDefaultAddressAndAssemblyVersion()
    {
        Environment.SetEnvironmentVariable(UrlVariable, null);
        VelopackApp.Build().SetLocator(VelopackLocator.CreateDefaultForPlatform()).Run();

        var updates = new UpdateService();

        Assert.Equal("https://updates.example/releases", updates.UpdateUrl);
        Assert.False(updates.IsInstalled);
        Assert.Equal("1.0.0", updates.CurrentVersion);
    }

    [Fact]
    public async Task Installed_NewerVersionOnFeed_IsFoundAndDownloaded()
    {
        using var feed = ServeFeed("1.1.0");
        var packages = RunInstalled();
        var updates = new UpdateService();

        var update = await updates.CheckAsync();
        Assert.NotNull(update);
        Assert.Equal("1.1.0", update.TargetFullRelease.Version.ToString());

        var reported = new List<int>();
        await updates.DownloadAsync(update, p => { lock (reported) reported.Add(p); });
        Assert.Equal(100, reported.Last());
        Assert.True(File.Exists(Path.Combine(packages, $"{AppId}-1.1.0-full.nupkg")));
    }

    [Fact]
    public async Task Installed_NothingNewerOnFeed_ReturnsNull()
    {
        using var feed = ServeFeed("1.0.0");
        RunInstalled();

        Assert.Null(await new UpdateService().CheckAsync());
    }

    /// <summary>Runs the Velopack hook as an installed copy of version 1.0.0; returns its packages folder.</summary>
    private string RunInstalled()
    {
        var packages = Directory.CreateDirectory(Path.Combine(_dir, "packages")).FullName;
        VelopackApp.Build().SetLocator(new TestVelopackLocator(AppId, "1.0.0", packages)).Run();
        return packages;
    }

    /// <summary>
    /// Writes a full package of the given version and the Linux channel's feed entry for it, serves
    /// both on a free port of 127.0.0.1 and points the update variable at it.
    /// </summary>
    private HttpListener ServeFeed(string version)
    {
        var feedDir = Directory.CreateDirectory(Path.Combine(_dir, "feed")).FullName;
        var fileName = $"{AppId}-{version}-full.nupkg";
        var package = Path.Combine(feedDir, fileName);
        using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
        using (var nuspec = new StreamWriter(zip.CreateEntry($"{AppId}.nuspec").Open()))
        {
            nuspec.Write($"""
                <?xml version="1.0" encoding="utf-8"?>
                <package xmlns="http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd">
                  <metadata><id>{AppId}</id><version>{version}</version></metadata>
                </package>
                """);
        }

        var bytes = File.ReadAllBytes(package);
        File.WriteAllText(Path.Combine(feedDir, "releases.linux.json"), $$"""
            {"Assets":[{"PackageId":"{{AppId}}","Version":"{{version}}","Type":"Full","FileName":"{{fileName}}",
            "SHA1":"{{Convert.ToHexString(SHA1.HashData(bytes))}}","SHA256":"{{Convert.ToHexString(SHA256.HashData(bytes))}}","Size":{{bytes.Length}}}]}
            """);

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var url = $"http://127.0.0.1:{port}/";
        var listener = new HttpListener { Prefixes = { url } };
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var file = Path.Combine(feedDir, Path.GetFileName(context.Request.Url!.AbsolutePath));
                if (File.Exists(file))
                    await context.Response.OutputStream.WriteAsync(await File.ReadAllBytesAsync(file));
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable(UrlVariable, url);
        return listener;
    }
}
