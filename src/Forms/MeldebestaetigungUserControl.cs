/*
 * Lists every "mb_" file in the configured receive folder, adding an invoice number and HR file
 * name from a JSON mapping store and two header values read from the file itself. A load first
 * scans the folder's HR files for invoice-number-to-file-name pairs and saves them through
 * FileMapperService. It then matches each mb_ file, by its name without the "mb_" prefix, against
 * stored records keyed by ProtokollNR. The loaded rows live in _allFiles: sorting replaces that
 * list with a reordered copy, and filtering only reads it, so each redraw starts from it. Open and
 * print act on the one selected row through the full path kept in the item's Tag.
 */
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRIROZA.Services;

namespace BRIROZA.Forms;

public class MeldebestaetigungUserControl : UserControl
{
    private ListView _listView = null!;
    private Label _lblTitle = null!;
    private Button _btnOpen = null!;
    private Button _btnPrint = null!;
    private ContextMenuStrip _contextMenu = null!;
    private TextBox _txtFilter = null!;
    private ComboBox _cmbFilterColumn = null!;

    private System.ComponentModel.IContainer? components = null;

    /// <summary>
    /// Full unfiltered result of the last load. The visible subset is always derived from it, so a
    /// sort followed by ApplyFilter keeps the current filter text in force.
    /// </summary>
    private List<FileMetadata> _allFiles = new();
    /// <summary>
    /// Stops overlapping loads: a call made while another load is still awaiting returns at once,
    /// instead of clearing the list under the running load.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// -1 means no column has been sorted yet, so the first click on any column sorts it ascending.
    /// </summary>
    private int _lastSortColumn = -1;
    private bool _isSortAscending = true;

    public MeldebestaetigungUserControl()
    {
        // On .NET (Core), Encoding.GetEncoding("Windows-1252") only works once this provider is
        // registered. ExtractHrMappings, ExtractMetadata and PrintSelectedFile all read files with
        // that encoding.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        InitializeComponent();
        // Must run before SetupLayout, which assigns _contextMenu to the list view; in the other
        // order the list view would get null.
        SetupContextMenu();
        SetupLayout();

        // Files are read when the control first loads, not in the constructor.
        Load += MeldebestaetigungUserControl_Load;
    }

    private void SetupContextMenu()
    {
        _contextMenu = new ContextMenuStrip();

        // The bold entry marks the default action, the same one that double-click and Enter start.
        var openMenu = new ToolStripMenuItem("Öffnen", null, (s, e) => OpenSelectedFileWithNotepad())
        {
            Font = new Font("Segoe UI", 9F, FontStyle.Bold)
        };

        var printMenu = new ToolStripMenuItem("Drucken", null, (s, e) => PrintSelectedFile());

        _contextMenu.Items.Add(openMenu);
        _contextMenu.Items.Add(printMenu);
    }

    private void SetupLayout()
    {
        _listView = new ListView
        {
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            GridLines = true,
            MultiSelect = false,
            ContextMenuStrip = _contextMenu,
            Font = new Font("Segoe UI", 9F, FontStyle.Regular)
        };

        // These column indexes are used by the switch in ListView_ColumnClick (4 is the period, 5
        // the date) and must match the SubItems order in DisplayFiles.
        _listView.Columns.Add("Dateiname", 80);
        _listView.Columns.Add("Rechnungs-Nr.", 100);
        _listView.Columns.Add("Antwort Datei", 90);
        _listView.Columns.Add("Versicherungsträger", 130);
        _listView.Columns.Add("Abrechnungszeitraum", 130);
        _listView.Columns.Add("Änderungsdatum", 120);

        _listView.ColumnClick += ListView_ColumnClick;
        _listView.DoubleClick += (s, e) => OpenSelectedFileWithNotepad();
        _listView.SelectedIndexChanged += (s, e) => 
        {
            // MultiSelect is false, so there is at most one selected item, and both buttons work
            // only on that item.
            bool hasSelection = _listView.SelectedItems.Count > 0;
            _btnOpen.Enabled = hasSelection;
            _btnPrint.Enabled = hasSelection;
        };
        _listView.KeyDown += (s, e) =>
        {
            // Enter opens and Ctrl+P prints; Handled keeps the key from being processed further.
            if (e.KeyCode == Keys.Return)
            {
                OpenSelectedFileWithNotepad();
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.P)
            {
                PrintSelectedFile();
                e.Handled = true;
            }
        };

        var bottomPanel = new Panel
        {
            Dock = DockStyle.Bottom,
            Height = 40,
            Padding = new Padding(10, 5, 10, 5),
            BackColor = Color.FromArgb(245, 247, 250)
        };

        _btnOpen = new Button
        {
            Text = "Öffnen",
            Width = 80,
            Height = 28,
            Dock = DockStyle.Right,
            FlatStyle = FlatStyle.Flat,
            Enabled = false
        };
        _btnOpen.Click += (s, e) => OpenSelectedFileWithNotepad();

        _btnPrint = new Button
        {
            Text = "Drucken",
            Width = 80,
            Height = 28,
            Dock = DockStyle.Right,
            FlatStyle = FlatStyle.Flat,
            Enabled = false
        };
        _btnPrint.Click += (s, e) => PrintSelectedFile();

        var spacerBtn = new Panel { Dock = DockStyle.Right, Width = 8 };
        // Among controls docked Right, the one added first sits furthest right, so Print ends up
        // at the edge, then the spacer, then Open.
        bottomPanel.Controls.Add(_btnPrint);
        bottomPanel.Controls.Add(spacerBtn);
        bottomPanel.Controls.Add(_btnOpen);

        var filterPanel = new Panel
        {
            Dock = DockStyle.Top,
            Height = 36,
            Padding = new Padding(10, 3, 10, 5),
            BackColor = Color.FromArgb(250, 252, 255)
        };

        var lblFilter = new Label
        {
            Text = "Filter:",
            AutoSize = true,
            Dock = DockStyle.Left,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(0, 5, 5, 0)
        };

        _cmbFilterColumn = new ComboBox
        {
            DropDownStyle = ComboBoxStyle.DropDownList,
            Width = 160,
            Dock = DockStyle.Left
        };
        // These item indexes are used by ApplyFilter and differ from the list column indexes: here
        // 0 means all fields, 1 is the invoice number and 5 the file name.
        _cmbFilterColumn.Items.AddRange(new object[]
        {
            "Alle Felder",
            "Rechnungs-Nr.",
            "Antwort Datei",
            "Versicherungsträger",
            "Abrechnungszeitraum",
            "Dateiname"
        });
        _cmbFilterColumn.SelectedIndex = 0;
        _cmbFilterColumn.SelectedIndexChanged += (s, e) => ApplyFilter();

        _txtFilter = new TextBox
        {
            Dock = DockStyle.Fill,
        };
        _txtFilter.TextChanged += (s, e) => ApplyFilter();

        var spacerFilter1 = new Panel { Dock = DockStyle.Left, Width = 8 };
        var spacerFilter2 = new Panel { Dock = DockStyle.Left, Width = 8 };

        // Docking is laid out from the last-added control backwards, so the label, spacer, combo
        // box and spacer take their widths on the left first, and the text box fills the rest.
        filterPanel.Controls.Add(_txtFilter);
        filterPanel.Controls.Add(spacerFilter2);
        filterPanel.Controls.Add(_cmbFilterColumn);
        filterPanel.Controls.Add(spacerFilter1);
        filterPanel.Controls.Add(lblFilter);

        // The Fill list view is added first, so it gets only the space left between the top filter
        // panel and the bottom button panel.
        this.Controls.Add(_listView);
        this.Controls.Add(filterPanel);
        this.Controls.Add(bottomPanel);
    }

    private async void MeldebestaetigungUserControl_Load(object? sender, EventArgs e)
    {
        await LoadFilesAsync();
    }

    /// <summary>
    /// Starts a load without waiting for it; the caller does not see when it ends or whether it
    /// failed.
    /// </summary>
    public void LoadFiles()
    {
        _ = LoadFilesAsync();
    }

    public async Task LoadFilesAsync()
    {
        if (_isLoading) return;
        _isLoading = true;

        try
        {
            _allFiles.Clear();

            string? receiveFolder = AppSettings.ReceiveFolderPath;
            if (string.IsNullOrWhiteSpace(receiveFolder) || !Directory.Exists(receiveFolder))
            {
                // When the folder is missing or not configured, the method warns and returns
                // before DisplayFiles, so the list view is not redrawn.
                MessageBox.Show("Der Ordner für empfangene Dateien wurde nicht gefunden oder ist nicht konfiguriert.",
                    "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Load mappings
            string mappingFile = AppSettings.MappingJsonFileName ?? "file_mappings.json";
            // The mapping file is looked up next to the application, not in the working directory;
            // "file_mappings.json" is used when no name is set.
            string mappingFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mappingFile);
            var mapperService = new FileMapperService(mappingFilePath);
            var allRecords = await mapperService.GetAllRecordsAsync();

            // Records without a ProtokollNR are skipped. Grouping ignores case, and only the first
            // record of each group is kept, in the order GetAllRecordsAsync returns them. For
            // example, "P1" and "p1" give one key, holding the first record's values.
            var mappings = allRecords
                .Where(r => !string.IsNullOrEmpty(r.ProtokollNR))
                .GroupBy(r => r.ProtokollNR!, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => (g.First().RechnungsNR, g.First().HRFileName), StringComparer.OrdinalIgnoreCase);

            // Extract and save HR mappings consistently
            var dir = new DirectoryInfo(receiveFolder);
            // HR pairs are found and saved before the mb_ scan, so each row below can prefer a
            // name from this scan over the stored one.
            var hrMappings = ExtractHrMappings(dir);
            if (hrMappings.Count > 0)
            {
                await mapperService.SaveHrMappingsAsync(hrMappings);
            }

            // Scan mb_ prefixed files
            foreach (var fileInfo in dir.EnumerateFiles("mb_*.*"))
            {
                var meta = ExtractMetadata(fileInfo);

                // protocol name without 'mb_'
                string nameWithoutExtension = Path.GetFileNameWithoutExtension(fileInfo.Name);
                // Example: "mb_P123.txt" gives "mb_P123" and then "P123", the key looked up among
                // the ProtokollNR values. The prefix test ignores case to match names such as
                // "MB_P123".
                string protocolNamePart = nameWithoutExtension.StartsWith("mb_", StringComparison.OrdinalIgnoreCase)
                    ? nameWithoutExtension.Substring(3)
                    : nameWithoutExtension;

                if (mappings.TryGetValue(protocolNamePart, out var mapping))
                {
                    meta.RechnungsNr = mapping.RechnungsNR;
                    // An HR file found in this scan takes priority. The stored HRFileName is used
                    // only when the scan found none for this invoice number; with neither, the
                    // column keeps "-".
                    if (hrMappings.TryGetValue(mapping.RechnungsNR, out var hrName))
                    {
                        meta.HrFileName = hrName;
                    }
                    else if (!string.IsNullOrEmpty(mapping.HRFileName))
                    {
                        meta.HrFileName = mapping.HRFileName;
                    }
                }

                _allFiles.Add(meta);
            }

            // Newest first by write time is the starting order, until a column header is clicked.
            _allFiles = _allFiles.OrderByDescending(f => f.LastWriteTime).ToList();
            DisplayFiles(_allFiles);
        }
        finally
        {
            _isLoading = false;
        }
    }

    /// <summary>
    /// Reads up to 35 lines of each "HR*" file. A line whose characters at positions 20–21 are "36"
    /// gives, from positions 22–31 trimmed, the invoice number. For example, a line with "36" at 20
    /// and "  4711    " at 22 maps "4711" to that file's name. If two files give the same number,
    /// the first one enumerated keeps it. A file that cannot be read is skipped, so the scan
    /// continues.
    /// </summary>
    private Dictionary<string, string> ExtractHrMappings(DirectoryInfo dir)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var hrFiles = dir.EnumerateFiles("HR*.*").ToList();
        var cp1252 = Encoding.GetEncoding("Windows-1252");

        foreach (var hrFile in hrFiles)
        {
            try
            {
                using var reader = new StreamReader(hrFile.FullName, cp1252);
                string? line;
                int lineCount = 0;

                while ((line = reader.ReadLine()) != null && lineCount < 35)
                {
                    lineCount++;
                    // The length check of at least 32 keeps Substring(22, 10) within the line.
                    if (line.Length >= 32 && line.Substring(20, 2) == "36")
                    {
                        string rechNr = line.Substring(22, 10).Trim();
                        // A blank number does not end this file's scan; later lines are still
                        // checked. Only a non-blank match ends it with break.
                        if (!string.IsNullOrEmpty(rechNr))
                        {
                            if (!result.ContainsKey(rechNr))
                            {
                                result[rechNr] = hrFile.Name;
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return result;
    }

    private FileMetadata ExtractMetadata(FileInfo fileInfo)
    {
        // Columns not found in the file show "-". Invoice number and HR name are filled in later
        // by LoadFilesAsync from the mappings.
        var meta = new FileMetadata
        {
            FileName = fileInfo.Name,
            FilePath = fileInfo.FullName,
            LastWriteTime = fileInfo.LastWriteTime,
            RechnungsNr = "-",
            HrFileName = "-",
            Versicherungstraeger = "-",
            Abrechnungszeitraum = "-"
        };

        // Any read error is swallowed, so the row still appears with the values found so far and
        // "-" for the rest.
        try
        {
            var cp1252 = Encoding.GetEncoding("Windows-1252");
            using var reader = new StreamReader(fileInfo.FullName, cp1252);
            string? line;
            int lineCount = 0;
            bool traegerFound = false;
            bool zeitraumFound = false;

            while ((line = reader.ReadLine()) != null && lineCount < 35)
            {
                lineCount++;
                // Because of the else-if, a line with both labels fills only the carrier; the
                // period is then taken from a later line.
                if (!traegerFound && (line.Contains("Versicherungstraeger:") || line.Contains("Versicherungsträger:")))
                {
                    // The value is the text after the last colon: "Versicherungsträger: Kasse
                    // Nord" gives "Kasse Nord". A value that itself contains a colon keeps only
                    // its last part.
                    meta.Versicherungstraeger = line.Split(':').LastOrDefault()?.Trim() ?? "-";
                    traegerFound = true;
                }
                else if (!zeitraumFound && line.Contains("Abrechnungszeitraum:"))
                {
                    meta.Abrechnungszeitraum = line.Split(':').LastOrDefault()?.Trim() ?? "-";
                    zeitraumFound = true;
                }
                // Reading stops once both values are found, or after 35 lines.
                if (traegerFound && zeitraumFound) break;
            }
        }
        catch { }

        return meta;
    }

    private void DisplayFiles(IEnumerable<FileMetadata> files)
    {
        // BeginUpdate and EndUpdate stop the list from redrawing once per added item while it is
        // rebuilt.
        _listView.BeginUpdate();
        _listView.Items.Clear();

        foreach (var file in files)
        {
            // Tag holds the full path, which OpenSelectedFileWithNotepad and PrintSelectedFile
            // read back.
            var item = new ListViewItem(file.FileName)
            {
                Tag = file.FilePath
            };

            item.SubItems.Add(file.RechnungsNr);
            item.SubItems.Add(file.HrFileName);
            item.SubItems.Add(file.Versicherungstraeger);
            item.SubItems.Add(file.Abrechnungszeitraum);
            // The date is shown as text only; sorting on column 5 uses the DateTime value.
            item.SubItems.Add(file.LastWriteTime.ToString("dd.MM.yyyy HH:mm:ss"));

            _listView.Items.Add(item);
        }

        _listView.EndUpdate();
    }

    private void ApplyFilter()
    {
        // Matching is case-insensitive and finds the query anywhere in the text, after trimming.
        // An empty query shows every row. Example: " Nord " with column choice 3 keeps rows whose
        // carrier contains "nord".
        string query = _txtFilter.Text.Trim().ToLower();
        int selectedCol = _cmbFilterColumn.SelectedIndex;

        if (string.IsNullOrEmpty(query))
        {
            DisplayFiles(_allFiles);
            return;
        }

        var filtered = _allFiles.Where(f =>
        {
            return selectedCol switch
            {
                1 => f.RechnungsNr.ToLower().Contains(query),
                2 => f.HrFileName.ToLower().Contains(query),
                3 => f.Versicherungstraeger.ToLower().Contains(query),
                4 => f.Abrechnungszeitraum.ToLower().Contains(query),
                5 => f.FileName.ToLower().Contains(query),
                _ => f.FileName.ToLower().Contains(query) ||
                     f.RechnungsNr.ToLower().Contains(query) ||
                     f.HrFileName.ToLower().Contains(query) ||
                     f.Versicherungstraeger.ToLower().Contains(query) ||
                     f.Abrechnungszeitraum.ToLower().Contains(query)
            };
        });

        DisplayFiles(filtered);
    }

    /// <summary>
    /// Keys ignore case, so "März", "MÄRZ" and "Mär" all give 3; full names and short forms are
    /// both listed.
    /// </summary>
    private static readonly Dictionary<string, int> GermanMonths = new(StringComparer.OrdinalIgnoreCase)
    {
        { "JANUAR", 1 }, { "JÄNNER", 1 }, { "JAN", 1 },
        { "FEBRUAR", 2 }, { "FEB", 2 },
        { "MÄRZ", 3 }, { "MAERZ", 3 }, { "MÄR", 3 },
        { "APRIL", 4 }, { "APR", 4 },
        { "MAI", 5 },
        { "JUNI", 6 }, { "JUN", 6 },
        { "JULI", 7 }, { "JUL", 7 },
        { "AUGUST", 8 }, { "AUG", 8 },
        { "SEPTEMBER", 9 }, { "SEP", 9 },
        { "OKTOBER", 10 }, { "OKT", 10 },
        { "NOVEMBER", 11 }, { "NOV", 11 },
        { "DEZEMBER", 12 }, { "DEZ", 12 }
    };

    /// <summary>
    /// "Januar 2024" gives (2024, 1). Empty text or "-" gives (0, 0), so rows without a period come
    /// first when sorting ascending. Tokens are split only on spaces and tabs, so "01/2024" matches
    /// neither a year nor a month and also gives (0, 0). When several tokens match, the last one
    /// wins.
    /// </summary>
    private static (int Year, int Month) ParseAbrechnungszeitraum(string rawText)
    {
        if (string.IsNullOrWhiteSpace(rawText) || rawText == "-")
            return (0, 0);

        // Split by space or tab
        var parts = rawText.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        int year = 0;
        int month = 0;

        foreach (var part in parts)
        {
            // Only numbers from 1901 to 2099 count as years; any other number is ignored.
            if (int.TryParse(part, out int yearVal) && yearVal > 1900 && yearVal < 2100)
            {
                year = yearVal;
            }
            else if (GermanMonths.TryGetValue(part, out int monthVal))
            {
                month = monthVal;
            }
        }

        return (year, month);
    }

    private void ListView_ColumnClick(object? sender, ColumnClickEventArgs e)
    {
        // Clicking the same column again reverses its direction; a new column always starts
        // ascending.
        if (e.Column == _lastSortColumn)
        {
            _isSortAscending = !_isSortAscending;
        }
        else
        {
            _lastSortColumn = e.Column;
            _isSortAscending = true;
        }

        // The period column is sorted by parsed year, then month, rather than by text, so "Februar
        // 2024" comes after "Dezember 2023".
        if (e.Column == 4)
        {
            if (_isSortAscending)
                _allFiles = _allFiles.OrderBy(f => ParseAbrechnungszeitraum(f.Abrechnungszeitraum).Year)
                                     .ThenBy(f => ParseAbrechnungszeitraum(f.Abrechnungszeitraum).Month).ToList();
            else
                _allFiles = _allFiles.OrderByDescending(f => ParseAbrechnungszeitraum(f.Abrechnungszeitraum).Year)
                                     .ThenByDescending(f => ParseAbrechnungszeitraum(f.Abrechnungszeitraum).Month).ToList();
        }
        else
        {
            // Keys are boxed as object and compared through the default comparer, so strings use
            // culture-aware order and dates use time order. Column 5 and any other index sort by
            // write time.
            Func<FileMetadata, object> keySelector = e.Column switch
            {
                0 => f => f.FileName,
                1 => f => f.RechnungsNr,
                2 => f => f.HrFileName,
                3 => f => f.Versicherungstraeger,
                5 => f => f.LastWriteTime,
                _ => f => f.LastWriteTime
            };

            _allFiles = _isSortAscending
                ? _allFiles.OrderBy(keySelector).ToList()
                : _allFiles.OrderByDescending(keySelector).ToList();
        }

        // Redraws from the reordered list with the current filter still applied.
        ApplyFilter();
    }

    private void OpenSelectedFileWithNotepad()
    {
        if (_listView.SelectedItems.Count == 0) return;

        var item = _listView.SelectedItems[0];
        // The path comes from the item's Tag. A row whose file has been removed since loading does
        // nothing.
        string filePath = item.Tag as string ?? string.Empty;

        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return;

        try
        {
            // The path is quoted so Notepad gets it as one argument even when it contains spaces.
            var psi = new ProcessStartInfo
            {
                FileName = "notepad.exe",
                Arguments = $"\"{filePath}\"",
                UseShellExecute = true
            };
            Process.Start(psi);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Datei konnte nicht geöffnet werden: {ex.Message}", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void PrintSelectedFile()
    {
        if (_listView.SelectedItems.Count == 0) return;

        var item = _listView.SelectedItems[0];
        string filePath = item.Tag as string ?? string.Empty;

        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return;

        try
        {
            var cp1252 = Encoding.GetEncoding("Windows-1252");
            // The whole file is read as Windows-1252 before the print dialog opens, so a read
            // error shows the message box without any dialog.
            string textToPrint = File.ReadAllText(filePath, cp1252);

            using var printDialog = new PrintDialog();
            using var pd = new System.Drawing.Printing.PrintDocument();
            printDialog.Document = pd;
            printDialog.AllowSomePages = true;

            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                using var printFont = new Font("Courier New", 10);
                using var pageFormat = new StringFormat(StringFormatFlags.LineLimit);
                int printedChars = 0;
                pd.PrintPage += (sender, args) =>
                {
                    // Print what fits on this page and go on with the rest on the next one
                    string rest = textToPrint.Substring(printedChars);
                    // LineLimit keeps partly fitting lines off the page, so charsOnPage counts
                    // only whole lines drawn. Example: with 5000 characters and 3000 fitting, the
                    // next page starts at index 3000.
                    args.Graphics!.MeasureString(rest, printFont, args.MarginBounds.Size, pageFormat, out int charsOnPage, out _);
                    args.Graphics!.DrawString(rest, printFont, Brushes.Black, args.MarginBounds, pageFormat);
                    printedChars += charsOnPage;
                    args.HasMorePages = printedChars < textToPrint.Length;
                };
                // The PrintPage handler runs during this call, before the font and format declared
                // with using are disposed at the end of the block.
                pd.Print();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Datei konnte nicht gedruckt werden: {ex.Message}", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// One list row. LoadFilesAsync creates it through ExtractMetadata; DisplayFiles, ApplyFilter
    /// and sorting read its fields.
    /// </summary>
    private class FileMetadata
    {
        public string FileName { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public string RechnungsNr { get; set; } = string.Empty;
        public string HrFileName { get; set; } = string.Empty;
        public string Versicherungstraeger { get; set; } = string.Empty;
        public string Abrechnungszeitraum { get; set; } = string.Empty;
        public DateTime LastWriteTime { get; set; }
    }

    protected override void Dispose(bool disposing)
    {
        // The components container is disposed only when disposing from code, not from the
        // finalizer.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets only scaling, name and default size; all child controls are built in SetupLayout.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // MeldebestaetigungUserControl
        // 
        this.AutoScaleDimensions = new SizeF(7F, 15F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Name = "MeldebestaetigungUserControl";
        this.Size = new Size(504, 449);
        this.ResumeLayout(false);

    }
}
