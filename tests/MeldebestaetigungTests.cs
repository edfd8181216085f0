/*
 * Checks the Meldebestätigungen view against a receive folder built from scratch. The test covers
 * which files become rows and how each row gets its Rechnungs-Nr. and HR answer from the mapping
 * file, and it covers filtering, column sorting, Öffnen and Drucken. All the prepared text is
 * written in code page 1252 so that umlauts survive. ShowReceiveFolder waits until three rows
 * exist before any test acts on the list.
 */
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BRIROZA.Forms;
using BRIROZA.Services;
using Xunit;

namespace BRIROZA.Tests;

public class MeldebestaetigungTests : ProgramFilesTest
{
    private static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);

    /// <summary>A receive folder with three Meldebestätigungen, one HR answer and the mapping of two of them.</summary>
    private Form ShowReceiveFolder()
    {
        // These three files have the mb_ prefix and carry Versicherungsträger and
        // Abrechnungszeitraum lines. Only the first of them starts with the word Meldebestätigung,
        // yet all three are expected as rows.
        File.WriteAllLines(Path.Combine(TempDir, "mb_100.txt"), new[] { "Meldebestätigung", "Versicherungsträger: ÖGK", "Abrechnungszeitraum: Februar 2026" }, Cp1252);
        File.WriteAllLines(Path.Combine(TempDir, "mb_101.txt"), new[] { "Versicherungsträger: BVAEB", "Abrechnungszeitraum: März 2025" }, Cp1252);
        File.WriteAllLines(Path.Combine(TempDir, "mb_102.txt"), new[] { "Versicherungsträger: SVS", "Abrechnungszeitraum: Dezember 2025" }, Cp1252);
        // The second line holds R001 after twenty spaces and a two-character field. The expected
        // rows link this answer to R001 alone.
        File.WriteAllLines(Path.Combine(TempDir, "HR000001.txt"), new[] { "Kopf", new string(' ', 20) + "36" + "R001".PadRight(10) + "Rest" }, Cp1252);
        // Neither this file nor the HR file may become a row, which the wait for exactly three
        // rows checks.
        File.WriteAllText(Path.Combine(TempDir, "other.txt"), "keine Meldebestätigung");
        var mapper = new FileMapperService(Path.Combine(BaseDir, "file_mappings.json"));
        // The mapping links R001 to Protokoll-Nr. 100 and R002 to 101. mb_102 has no entry and
        // shows "-".
        mapper.RecordSentFileAsync("R001", "100", DateTime.Now).GetAwaiter().GetResult();
        mapper.RecordSentFileAsync("R002", "101", DateTime.Now).GetAwaiter().GetResult();
        SetSetting("ReceiveFolderPath", TempDir);

        var form = Ui.Show(new MeldebestaetigungUserControl());
        // The list may fill after Show returns, so messages are pumped until the rows appear.
        Ui.PumpUntil(() => Ui.Find<ListView>(form).Items.Count == 3);
        return form;
    }

    /// <summary>
    /// Returns the first five cell texts of each row in display order: file name, Rechnungs-Nr., HR
    /// file, Versicherungsträger and Zeitraum.
    /// </summary>
    private static string[][] Rows(Form form) => Ui.Find<ListView>(form).Items.Cast<ListViewItem>()
        .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(5).Select(s => s.Text).ToArray()).ToArray();

    private static void SelectFirst(Form form) => Ui.Find<ListView>(form).Items[0].Selected = true;

    [Fact]
    public void List_ShowsRechnungsNrHrFileTraegerAndZeitraum() => Ui.Run(() =>
    {
        using var form = ShowReceiveFolder();

        // The rows are ordered by file name here because this test does not check the list's
        // initial order.
        var rows = Rows(form).OrderBy(r => r[0]).ToArray();
        Assert.Equal(new[] { "mb_100.txt", "R001", "HR000001.txt", "ÖGK", "Februar 2026" }, rows[0]);
        Assert.Equal(new[] { "mb_101.txt", "R002", "-", "BVAEB", "März 2025" }, rows[1]);
        Assert.Equal(new[] { "mb_102.txt", "-", "-", "SVS", "Dezember 2025" }, rows[2]);
        var records = new FileMapperService(Path.Combine(BaseDir, "file_mappings.json")).GetAllRecordsAsync().GetAwaiter().GetResult();
        // Loading the list also wrote the HR link into the mapping file, and a fresh mapper reads
        // it back from disk.
        Assert.Equal("HR000001.txt", records.Single(r => r.RechnungsNR == "R001").HRFileName);
    });

    [Fact]
    public void List_FiltersByColumnAndSortsZeitraumByYearAndMonth() => Ui.Run(() =>
    {
        using var form = ShowReceiveFolder();
        var filter = Ui.Find<TextBox>(form);
        var column = Ui.Find<ComboBox>(form);

        // Lower-case r00 still matches R001 and R002, so the match ignores case. The row shown as
        // "-" drops out.
        filter.Text = "r00";
        Assert.Equal(new[] { "R001", "R002" }, Rows(form).Select(r => r[1]).OrderBy(n => n));
        // With the Versicherungsträger column chosen, no Träger contains r00, so the list becomes
        // empty.
        column.SelectedIndex = 3; // Versicherungsträger
        Assert.Empty(Rows(form));
        filter.Text = "bvaeb";
        Assert.Equal("mb_101.txt", Rows(form).Single()[0]);
        filter.Text = "";

        // OnColumnClick is protected, and invoking it through reflection raises ColumnClick just
        // as a header click would.
        var onColumnClick = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)!;
        onColumnClick.Invoke(Ui.Find<ListView>(form), new object[] { new ColumnClickEventArgs(4) });
        // Sorting goes by year and then by month, so März 2025 comes before Dezember 2025. Sorting
        // by plain text would put Dezember first.
        Assert.Equal(new[] { "März 2025", "Dezember 2025", "Februar 2026" }, Rows(form).Select(r => r[4]));
        onColumnClick.Invoke(Ui.Find<ListView>(form), new object[] { new ColumnClickEventArgs(4) });
        // A second click on the same column reverses the order.
        Assert.Equal(new[] { "Februar 2026", "Dezember 2025", "März 2025" }, Rows(form).Select(r => r[4]));
        onColumnClick.Invoke(Ui.Find<ListView>(form), new object[] { new ColumnClickEventArgs(1) });
        // A different column sorts ascending by its text, so "-" comes before R001.
        Assert.Equal(new[] { "-", "R001", "R002" }, Rows(form).Select(r => r[1]));
    });

    [Fact]
    public void Oeffnen_HandsTheSelectedFileToNotepad() => Ui.Run(() =>
    {
        string opened = Path.Combine(TempDir, "opened.txt");
        // A shell script named notepad.exe writes its first argument into opened.txt, which
        // reveals the path that Öffnen passes on.
        string notepad = Path.Combine(Dir("bin"), "notepad.exe");
        File.WriteAllText(notepad, $"#!/bin/sh\necho \"$1\" > \"{opened}\"\n");
        Process("chmod", $"+x \"{notepad}\"");
        string path = Environment.GetEnvironmentVariable("PATH")!;
        // The script's folder goes first on PATH, joined with a colon as on Unix, so it is found
        // before any other notepad.exe.
        Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(notepad) + ":" + path);
        try
        {
            using var form = ShowReceiveFolder();
            SelectFirst(form);
            Ui.Button(form, "Öffnen").PerformClick();
            Ui.PumpUntil(() => File.Exists(opened) && new FileInfo(opened).Length > 0);
            // The row's Tag holds the full path of the file, and that path is the expected
            // argument.
            Assert.Equal(Ui.Find<ListView>(form).Items[0].Tag, File.ReadAllText(opened).Trim());
        }
        finally
        {
            // PATH is restored even when an assertion fails, so later tests search as usual.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    });

    [Fact]
    public void Drucken_PrintsTheSelectedFileAfterThePrintDialogOnAsManyPagesAsItNeeds() => Ui.Run(() =>
    {
        var pdfFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
        // The print is expected to land as a new file in the PDF folder of the user profile.
        // Counting the files first keeps an older PDF from ending the wait.
        int printed = Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder).Length : 0;
        using var form = ShowReceiveFolder();
        var dialogs = Ui.AnswerDialogs();
        SelectFirst(form);
        // The selected file gets 150 lines, so the output has to span several pages.
        File.WriteAllLines((string)Ui.Find<ListView>(form).SelectedItems[0].Tag, Enumerable.Range(1, 150).Select(i => $"Zeile {i}"), Cp1252);

        Ui.Button(form, "Drucken").PerformClick();

        // The print dialog, titled Print, is the only dialog, and it is answered with OK.
        Assert.Equal(new[] { "Print" }, dialogs);
        Ui.PumpUntil(() => Directory.Exists(pdfFolder) && Directory.GetFiles(pdfFolder).Length > printed);
        string pdf = Directory.GetFiles(pdfFolder).OrderBy(File.GetLastWriteTime).Last();
        // The PDF may still be being written, so the wait lasts until the trailer %%EOF appears.
        Ui.PumpUntil(() => File.ReadAllText(pdf).TrimEnd().EndsWith("%%EOF"));
        // The \b keeps /Type /Pages from being counted. Three pages for 150 lines means each page
        // holds between 50 and 74 lines.
        Assert.Equal(3, Regex.Matches(File.ReadAllText(pdf), @"/Type\s*/Page\b").Count); // 150 lines take three pages
    });

    /// <summary>
    /// Starts a process and blocks until it exits.
    /// </summary>
    private static void Process(string file, string arguments) => System.Diagnostics.Process.Start(file, arguments)!.WaitForExit();
}
