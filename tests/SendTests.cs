/*
 * Tests sending billing files. It covers choosing and removing files in MainUserControl, the
 * settings Hochladen checks before it sends, and a full upload to the local ELDA server through to
 * the mapping file, the sent folder and the received mb_ answers. It also calls
 * EldaService.ProcessFiles directly with a failing upload, a missing file and more server files
 * than one elda.ret lists.
 */
using System.Text;
using System.Windows.Forms;
using BRIROZA.Forms;
using BRIROZA.Services;
using BRIROZA.Utils;
using EldaFtpClient.App.Services;
using Xunit;

namespace BRIROZA.Tests;

public class SendTests : ProgramFilesTest
{
    /// <summary>
    /// Each file carries a Träger and a Zeitraum that the upload test later looks for again in the
    /// matching mb_ answer.
    /// </summary>
    private static string WriteBillingFile(string folder, string name, string traeger)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllLines(path, new[] { "Abrechnung", "Versicherungsträger: " + traeger, "Abrechnungszeitraum: Jänner 2026" }, Encoding.GetEncoding(1252));
        return path;
    }

    /// <summary>
    /// Chosen files appear as labels with a string Tag. Their texts are returned in control order.
    /// </summary>
    private static string[] ChosenFiles(Control view) => Ui.All(view).OfType<Label>().Where(l => l.Tag is string).Select(l => l.Text).ToArray();

    [Fact]
    public void Dateien_AreListedOnceAndRemovedWithTheCrossOrTheContextMenu() => Ui.Run(() =>
    {
        foreach (var name in new[] { "a.txt", "b.txt", "c.txt" }) File.WriteAllText(Path.Combine(TempDir, name), name);
        SetSetting("SendFolderPath", TempDir);
        SetSetting("ReceiveFolderPath", TempDir);
        SetSetting("EldaSerialNumber", 4711);
        using var form = Ui.Show(new MainUserControl());

        // The second selection overlaps the first on b.txt, which must still be listed only once.
        Ui.AnswerDialogs("a.txt", "b.txt");
        Ui.Button(form, "Dateien auswählen").PerformClick();
        Ui.AnswerDialogs("b.txt", "c.txt");
        Ui.Button(form, "Dateien auswählen").PerformClick();
        Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, ChosenFiles(form));

        // The cross sits in a panel whose Tag is the full path, and that is how b.txt's row is
        // picked.
        Ui.Find<Button>(form, b => b.Text == "✕" && (string)b.Parent.Tag == Path.Combine(TempDir, "b.txt")).PerformClick();
        Assert.Equal(new[] { "a.txt", "c.txt" }, ChosenFiles(form));
        // ToList takes a copy first, because each removal changes the controls being walked.
        foreach (var panel in Ui.All(form).OfType<Panel>().Where(p => p.Tag is string).ToList())
            panel.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Entfernen").PerformClick();
        Assert.Empty(ChosenFiles(form));

        var dialogs = Ui.AnswerDialogs();
        Ui.Button(form, "Hochladen").PerformClick();
        // With nothing chosen, Hochladen only shows a dialog titled Keine Datei.
        Assert.Equal(new[] { "Keine Datei" }, dialogs);
    });

    [Fact]
    public void Hochladen_RefusesWithoutSerialNumberOrReceiveFolder() => Ui.Run(() =>
    {
        using var form = Ui.Show(new MainUserControl());
        var dialogs = Ui.AnswerDialogs();

        // The first click has no serial number set. The second has a receive folder that was never
        // created, and each click is expected to give its own dialog.
        Ui.Button(form, "Hochladen").PerformClick();
        SetSetting("EldaSerialNumber", 4711);
        SetSetting("ReceiveFolderPath", Path.Combine(TempDir, "fehlt"));
        Ui.Button(form, "Hochladen").PerformClick();

        Assert.Equal(new[] { "Fehlende Einstellung", "Ungültiger Pfad" }, dialogs);
    });

    [Fact]
    public void Hochladen_SendsTheFilesRecordsTheMappingAndMovesTheSentOnesToTheSentFolder() => Ui.Run(() =>
    {
        using var server = StubServer.Elda(Dir("home"));
        string send = Dir("senden"), receive = Dir("empfangen"), sent = Path.Combine(TempDir, "gesendet");
        WriteBillingFile(send, "HV_R001_a.txt", "ÖGK");
        WriteBillingFile(send, "HV_R002_b.txt", "BVAEB");
        WriteBillingFile(send, "HV_R009_x.txt", "ÖGK");
        Directory.CreateDirectory(Path.Combine(TempDir, "home", "HV_R009_x.txt")); // the server cannot store this upload
        SetSetting("EldaHost", "localhost");
        SetSetting("EldaPort", server.Port);
        SetSetting("EldaSerialNumber", 4711);
        SetSetting("SendFolderPath", send);
        SetSetting("ReceiveFolderPath", receive);
        SetSetting("SentFolderPath", sent);
        // The password is stored only as its hash, and the upload is expected to log in with it.
        CredentialUtils.SavePasswordHash("geheim");
        using var form = Ui.Show(new MainUserControl());

        var dialogs = Ui.AnswerDialogs("HV_R001_a.txt", "HV_R002_b.txt", "HV_R009_x.txt");
        Ui.Button(form, "Dateien auswählen").PerformClick();
        Ui.Button(form, "Hochladen").PerformClick();
        // The wait needs both dialogs answered and Hochladen enabled again, which the test takes
        // as the end of the upload.
        Ui.PumpUntil(() => dialogs.Count == 2 && Ui.Button(form, "Hochladen").Enabled);

        // Of the labels, the green one that is visible reports the count of received answers.
        Assert.Equal("2 Datei(en) heruntergeladen", Ui.Find<Label>(form, l => l.ForeColor == System.Drawing.Color.Green && l.Visible).Text);
        // After the upload the choice list is cleared, including the file that failed.
        Assert.Empty(ChosenFiles(form));
        Assert.Equal(new[] { Path.Combine(send, "HV_R009_x.txt") }, Directory.GetFiles(send)); // not sent, so not moved
        Assert.Equal(new[] { "HV_R001_a.txt", "HV_R002_b.txt" }, Directory.GetFiles(sent).Select(Path.GetFileName).OrderBy(n => n));
        // Only files with the mb_ prefix are expected in the receive folder.
        Assert.Equal(new[] { "mb_" }, Directory.GetFiles(receive).Select(f => Path.GetFileName(f).Substring(0, 3)).Distinct());
        var records = new FileMapperService(Path.Combine(BaseDir, "file_mappings.json")).GetAllRecordsAsync().GetAwaiter().GetResult();
        foreach (var (rechnungsNr, traeger) in new[] { ("R001", "ÖGK"), ("R002", "BVAEB") })
        {
            // The Protokoll-Nr. stored for each Rechnungs-Nr. names its mb_ file, which must echo
            // the sent file's name, Träger and Zeitraum.
            var mb = File.ReadAllText(Path.Combine(receive, $"mb_{records.Single(r => r.RechnungsNR == rechnungsNr).ProtokollNR}.txt"), Encoding.GetEncoding(1252));
            Assert.Contains($"HV_{rechnungsNr}_", mb);
            Assert.Contains("Versicherungsträger: " + traeger, mb);
            Assert.Contains("Abrechnungszeitraum: Jänner 2026", mb);
        }
    });

    [Fact]
    public void ProcessFiles_SkipsFailedUploadsAndRepeatsWhileEldaRetHas200Lines()
    {
        string home = Dir("home"), send = Dir("senden"), receive = Dir("empfangen");
        using var server = StubServer.Elda(home);
        // 250 server files are more than one elda.ret can list, so a second round is forced.
        for (int i = 1; i <= 250; i++) File.WriteAllText(Path.Combine(home, $"HR{i:0000}.txt"), "HR");
        Directory.CreateDirectory(Path.Combine(home, "HV_R009_x.txt")); // the server cannot store this upload
        string failing = WriteBillingFile(send, "HV_R009_x.txt", "ÖGK");
        // This path is never written, so the file does not exist when it is passed.
        string missing = Path.Combine(send, "HV_R008_x.txt");
        string file = WriteBillingFile(send, "HV_R001_a.txt", "ÖGK");

        // The serial number is passed as text and the password as its SHA-512 hash. The result
        // maps each input path to the files received for it.
        var results = new EldaService().ProcessFiles("localhost", server.Port, "4711", SecurityUtils.Sha512("geheim"), new[] { failing, missing, file }, receive);

        // A failed upload still gets a key with an empty list, while a missing file gets no key at
        // all.
        Assert.Empty(results[failing]);
        Assert.False(results.ContainsKey(missing));
        // elda.ret lists 200 files at most: 250 HR files and the two uploads' mb_ files take a second round
        Assert.Equal(252, results[file].Count);
        // One file in the receive folder beyond the 252 received is left out of the count.
        Assert.Equal(252, Directory.GetFiles(receive).Length - 1);
    }
}
