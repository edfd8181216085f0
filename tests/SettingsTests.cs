/*
 * Tests the settings view. Speichern writes the folders, the serial number and the password hash
 * to appsettings.json and then runs the licence check, which ends the program when no server
 * answers. Reopening the view shows the stored values and a placeholder in place of the password.
 * Verbindungstest reports Erfolg only for the right serial number, the right password and a
 * certificate that is trusted.
 */
using System.Windows.Forms;
using BRIROZA.Forms;
using BRIROZA.Utils;
using EldaFtpClient.App.Services;
using Xunit;

namespace BRIROZA.Tests;

public class SettingsTests : ProgramFilesTest
{
    /// <summary>
    /// Finds the TableLayoutPanel row whose label reads the name plus a colon, and takes the first
    /// TextBox inside it.
    /// </summary>
    private static TextBox Input(Control view, string name) =>
        Ui.All(Ui.Find<TableLayoutPanel>(view, row => row.Controls.OfType<Label>().Any(l => l.Text == name + ":"))).OfType<TextBox>().First();

    /// <summary>
    /// The password box is the only input that masks its text.
    /// </summary>
    private static TextBox Password(Control view) => Ui.Find<TextBox>(view, t => t.UseSystemPasswordChar);

    [Fact]
    public void Speichern_StoresFoldersSerialNumberAndPasswordHash_ThenChecksTheLicence() => Ui.Run(() =>
    {
        // Nothing listens on this port, so the licence check after saving fails.
        SetSetting("LorderelServerUrl", $"http://127.0.0.1:{StubServer.FreePort()}/");
        using (var form = Ui.Show(new SettingsUserControl()))
        {
            Input(form, "Ordner für zu sendende Dateien").Text = "/daten/senden";
            Input(form, "Ordner für empfangene Dateien").Text = "/daten/empfangen";
            Input(form, "Ordner für gesendete Dateien").Text = "/daten/gesendet";
            Ui.Find<NumericUpDown>(form).Value = 4711;
            Password(form).Text = "geheim";
            Ui.Button(form, "Speichern").PerformClick();
            Ui.PumpUntil(() => NewLog().Contains("Authentication failed. Exiting application."));
            Ui.PumpUntil(() => form.IsDisposed); // Application.Exit closes the program's windows
        }

        Assert.Equal("/daten/senden", AppSettings.SendFolderPath);
        Assert.Equal("/daten/empfangen", AppSettings.ReceiveFolderPath);
        Assert.Equal("/daten/gesendet", AppSettings.SentFolderPath);
        Assert.Equal(4711, AppSettings.EldaSerialNumber);
        Assert.Equal(SecurityUtils.Sha512("geheim"), CredentialUtils.LoadPasswordHash());
        // The plain password must not appear anywhere in the settings file.
        Assert.DoesNotContain("geheim", File.ReadAllText(Path.Combine(BaseDir, "appsettings.json")));

        // Reopened, the view shows the stored values and the placeholder, which saving keeps as it is
        using (var form = Ui.Show(new SettingsUserControl()))
        {
            Assert.Equal("/daten/empfangen", Input(form, "Ordner für empfangene Dateien").Text);
            Assert.Equal(4711, Ui.Find<NumericUpDown>(form).Value);
            // Eight asterisks stand in the password box in place of the stored hash.
            Assert.Equal("********", Password(form).Text);
            Ui.Button(form, "Speichern").PerformClick();
            Ui.PumpUntil(() => form.IsDisposed);
        }
        // Saving with the placeholder left unchanged keeps the hash and does not replace it with
        // the hash of the asterisks.
        Assert.Equal(SecurityUtils.Sha512("geheim"), CredentialUtils.LoadPasswordHash());
    });

    [Fact]
    public void Verbindungstest_ReportsSuccessOnlyWithTheRightPasswordAndATrustedCertificate() => Ui.Run(() =>
    {
        using var server = StubServer.Elda(Dir("home"));
        SetSetting("EldaHost", "localhost");
        SetSetting("EldaPort", server.Port);
        using var form = Ui.Show(new SettingsUserControl());
        var captions = Ui.AnswerDialogs();

        Ui.Button(form, "Verbindungstest").PerformClick();
        Ui.PumpUntil(() => captions.Count == 1);
        Assert.Equal("Fehler", captions[0]); // serial number 0

        Ui.Find<NumericUpDown>(form).Value = 4711;
        // The right password must give Erfolg and a wrong one Fehler, with each caption counted
        // after its own click.
        foreach (var (password, expected) in new[] { ("geheim", "Erfolg"), ("falsch", "Fehler") })
        {
            Password(form).Text = password;
            int before = captions.Count;
            Ui.Button(form, "Verbindungstest").PerformClick();
            Ui.PumpUntil(() => captions.Count > before);
            Assert.Equal(expected, captions.Last());
        }

        // This server's certificate is not added to the trust store, so even the right password is
        // expected to fail.
        using var untrusted = StubServer.Elda(Dir("home2"), trusted: false);
        SetSetting("EldaPort", untrusted.Port);
        Password(form).Text = "geheim";
        Ui.Button(form, "Verbindungstest").PerformClick();
        // That makes four captions: serial number 0, the right password, the wrong password and
        // the untrusted server.
        Ui.PumpUntil(() => captions.Count == 4);
        Assert.Equal("Fehler", captions.Last()); // a server certificate that no one trusts
    });
}
