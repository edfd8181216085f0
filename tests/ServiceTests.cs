/*
 * Tests three services on their own: the mapping file, the licence check and the update check. The
 * last two talk to a local Python HTTP server started by StubServer, which LorderelServerUrl
 * points at.
 */
using BRIROZA.Services;
using Xunit;

namespace BRIROZA.Tests;

public class ServiceTests : ProgramFilesTest
{
    [Fact]
    public async Task FileMapper_RecordsReadsAndSetsHrFilesPerRechnungsNr()
    {
        var mapper = new FileMapperService(Path.Combine(TempDir, "mapping.json"));
        // While the mapping file does not exist, an empty list comes back.
        Assert.Empty(await mapper.GetAllRecordsAsync());

        await mapper.RecordSentFileAsync("R001", "100", new DateTime(2026, 1, 5));
        await mapper.RecordSentFileAsync("R002", "101", new DateTime(2026, 1, 6));
        // R404 has no record, so its entry is ignored and adds no record.
        await mapper.SaveHrMappingsAsync(new Dictionary<string, string> { ["R002"] = "HR000002.txt", ["R404"] = "HR000404.txt" });

        // A new instance reads from disk, which shows that the records were saved and not just
        // held in memory.
        var records = await new FileMapperService(Path.Combine(TempDir, "mapping.json")).GetAllRecordsAsync();
        // R001 had no entry in the dictionary, so its HRFileName stays null.
        Assert.Equal(new[] { ("R001", "100", (string?)null), ("R002", "101", "HR000002.txt") }, records.Select(r => (r.RechnungsNR, r.ProtokollNR!, r.HRFileName)));
        Assert.Equal(new DateTime(2026, 1, 6), records[1].SentAt);
    }

    [Fact]
    public async Task Licence_IsRefusedByTheLicenceServer()
    {
        using var server = new StubServer("lorderel_server.py");
        SetSetting("LorderelServerUrl", $"http://127.0.0.1:{server.Port}/");

        Assert.False(await LORDERELAuthenticationService.AuthenticateAsync("4711"));
        // The log line carries the status code that the server refused with.
        Assert.Contains("LORDEREL licence refused for serial number 4711: HTTP 403.", NewLog());
    }

    [Fact]
    public async Task Update_StartsTheInstallerOnlyForANewerVersion()
    {
        string updates = Dir("updates");
        string installer = Path.Combine(Path.GetTempPath(), "setup.exe");
        // Deleting the installer first means any file found later came from this run.
        File.Delete(installer);
        // the new version's installer: here the program itself, which ends at the licence check
        File.Copy(typeof(MainForm).Assembly.Location, Path.Combine(updates, "setup.exe"));
        using var server = new StubServer("lorderel_server.py", $"\"{updates}\"");
        SetSetting("LorderelServerUrl", $"http://127.0.0.1:{server.Port}/");

        // GetStringAsync throws on the 404, and the catch turns that into false.
        Assert.False(await UpdateService.CheckAndPerformUpdateAsync()); // no version.txt: 404
        File.WriteAllText(Path.Combine(updates, "version.txt"), "1.0.0.0\n");
        Assert.False(await UpdateService.CheckAndPerformUpdateAsync());
        Assert.False(File.Exists(installer));

        // Version.Parse("1.0.1") leaves Revision at -1, but its Build of 1 already makes it
        // greater than 1.0.0.0.
        File.WriteAllText(Path.Combine(updates, "version.txt"), "1.0.1\n");
        Assert.True(await UpdateService.CheckAndPerformUpdateAsync());
        Assert.Equal(File.ReadAllBytes(Path.Combine(updates, "setup.exe")), File.ReadAllBytes(installer));
        Assert.Contains("Installer started: " + installer, NewLog());
    }
}
