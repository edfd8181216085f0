/*
 * Drives the main window through the program's startup and its navigation on the shared UI thread.
 * Startup is checked only through the new log lines, because the entry point ends once the licence
 * check fails. The form tests then look at menus, tab buttons and the test-server warning, and at
 * how the Info and Einstellungen overlays hand back to the tab that was open before them.
 */
using System.Drawing;
using System.Windows.Forms;
using BRIROZA.Forms;
using Xunit;

namespace BRIROZA.Tests;

public class MainFormTests : ProgramFilesTest
{
    /// <summary>
    /// Picks the first UserControl in the depth-first walk of the form's controls, which these
    /// tests take as the view currently on show.
    /// </summary>
    private static UserControl ActiveView(Form form) => Ui.Find<UserControl>(form);

    [Fact]
    public void Start_EndsWhenTheLicenceServerDoesNotAnswer()
    {
        // A port taken from FreePort has no listener once it is released, so the licence request
        // cannot connect and AuthenticateAsync returns false.
        SetSetting("LorderelServerUrl", $"http://127.0.0.1:{StubServer.FreePort()}/");

        // Runs the program's entry point with no arguments; Ui.Run blocks until it returns.
        Ui.Run(() => typeof(MainForm).Assembly.EntryPoint!.Invoke(null, null));

        var log = NewLog();
        Assert.Contains("Application started.", log);
        Assert.Contains("Checking LORDEREL authentication.", log);
        Assert.Contains("Authentication failed. Exiting application.", log);
        // The window line must be absent, which shows that startup stopped at the failed check.
        Assert.DoesNotContain("Starting main application window.", log);
    }

    [Fact]
    public void MainForm_ShowsTabsMenusAndWarnsOnlyForTheTestServer() => Ui.Run(() =>
    {
        using (var form = new MainForm())
        {
            form.Show();
            Assert.Equal(new[] { "Einstellungen", "Info" }, form.MainMenuStrip!.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.True(Ui.Button(form, "Dateiübertragung").Visible);
            Assert.True(Ui.Button(form, "Meldebestätigungen").Visible);
            Assert.IsType<MainUserControl>(ActiveView(form));
            // The warning label is the one with a gold background, and it is found that way
            // because its text changes.
            var warning = Ui.Find<Label>(form, l => l.BackColor == Color.Gold);
            Assert.True(warning.Visible);
            Assert.Equal("WARNUNG: Testserver aktiv (ftps-test.elda.at)", warning.Text);
        }

        // The second form is created only after the host is changed, so it starts with the
        // production host.
        SetSetting("EldaHost", "ftps.elda.at");
        using (var form = new MainForm())
        {
            form.Show();
            Assert.False(Ui.Find<Label>(form, l => l.BackColor == Color.Gold).Visible);
        }
    });

    [Fact]
    public void Overlays_ZurueckReturnsToTheActiveTab() => Ui.Run(() =>
    {
        // The Meldebestätigungen view is given an existing folder to list, so switching to it does
        // not fail.
        SetSetting("ReceiveFolderPath", TempDir);
        using var form = new MainForm();
        form.Show();
        // Switching away from the default tab lets the test tell a return to the active tab from a
        // return to MainUserControl.
        Ui.Button(form, "Meldebestätigungen").PerformClick();
        var navButton = Ui.Button(form, "Dateiübertragung");

        foreach (var overlay in new[] { "Info", "Einstellungen" })
        {
            form.MainMenuStrip!.Items.Cast<ToolStripItem>().First(i => i.Text == overlay).PerformClick();
            // While an overlay is open the tab buttons are hidden, and Zurück must show them
            // again.
            Assert.False(navButton.Visible);
            Assert.IsType(overlay == "Info" ? typeof(InfoUserControl) : typeof(SettingsUserControl), ActiveView(form));
            if (overlay == "Info") Assert.Contains("LORDEREL ELDA FTPS", Ui.All(form).Select(c => c.Text));

            Ui.Button(form, "Zurück").PerformClick();
            Assert.True(navButton.Visible);
            Assert.IsType<MeldebestaetigungUserControl>(ActiveView(form));
        }
    });
}
