/*
 * Lets the user pick files, shows each one as a removable row, and on submit passes them to
 * EldaService.ProcessFiles on a worker thread, tinting the submit button to show progress. If at
 * least one file was downloaded, it records invoice-to-protocol number pairs in a JSON mapping
 * file. It then moves each source file that produced downloads into the sent folder, deletes
 * elda.ret from the output folder and opens that folder. _selectedFilePaths and the rows in
 * filesFlowLayoutPanel are always added and removed together. All settings are read from
 * AppSettings at the moment a button is clicked.
 */
using EldaFtpClient.App.Services;
using BRIROZA.Services;
using BRIROZA.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BRIROZA.Forms
{
    public class MainUserControl : UserControl
    {
        /// <summary>
        /// Last percent reported by the progress handler; BtnSubmit_Paint fills that share of the
        /// button, and 0 means no fill. It is reset to 0 before and after each run.
        /// </summary>
        private int _uploadProgressPercent;
        private System.ComponentModel.IContainer components = null;

        private TableLayoutPanel tableLayoutPanel;
        private Button btnSubmit;
        private Button btnFileSelect;
        private Label labelTitle;
        private Label successLabel;
        private FlowLayoutPanel filesFlowLayoutPanel;

        /// <summary>
        /// Full paths chosen for sending; each entry has exactly one row panel whose Tag holds the
        /// same path.
        /// </summary>
        private readonly List<string> _selectedFilePaths = new List<string>();

        public MainUserControl()
        {
            InitializeComponent();

            // Rows are sized to the panel's client width, so they are resized whenever the panel
            // is, and horizontal scrolling is turned off; vertical AutoScroll from the designer
            // stays active.
            filesFlowLayoutPanel.SizeChanged += (s, e) => AdjustPanelWidths();
            filesFlowLayoutPanel.HorizontalScroll.Maximum = 0;
            filesFlowLayoutPanel.HorizontalScroll.Enabled = false;
            filesFlowLayoutPanel.HorizontalScroll.Visible = false;

            btnSubmit.Paint += BtnSubmit_Paint;
        }
        /// <summary>
        /// Runs after the button's own painting and overlays a translucent blue bar from the left
        /// edge. Example: width 194 at 45 percent gives (int)(194 * 0.45) = 87 pixels.
        /// </summary>
        private void BtnSubmit_Paint(object sender, PaintEventArgs e)
        {
            if (_uploadProgressPercent > 0)
            {
                int progressWidth = (int)(btnSubmit.Width * (_uploadProgressPercent / 100.0));
                var progressRect = new Rectangle(0, 0, progressWidth, btnSubmit.Height);
                using (var progressBrush = new SolidBrush(Color.FromArgb(90, 0, 120, 215)))
                {
                    e.Graphics.FillRectangle(progressBrush, progressRect);
                }
            }
        }

        /// <summary>
        /// Opens a multi-select dialog in the send folder, or in C:\ if that folder does not exist.
        /// Only paths not already in the list are added, so re-selecting a file does not create a
        /// second row.
        /// </summary>
        private void btnFileSelect_Click(object sender, EventArgs e)
        {
            using (var fileDialog = new OpenFileDialog())
            {
                var sendFolder = AppSettings.SendFolderPath;
                fileDialog.InitialDirectory = Directory.Exists(sendFolder) ? sendFolder : @"c:\";

                fileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                fileDialog.FilterIndex = 1;
                fileDialog.RestoreDirectory = true;
                fileDialog.Multiselect = true;

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (string filePath in fileDialog.FileNames)
                    {
                        if (!_selectedFilePaths.Contains(filePath))
                        {
                            _selectedFilePaths.Add(filePath);
                            AddFileToLayoutPanel(filePath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row: a panel tagged with the full path, a label showing only the file name, a
        /// ✕ button docked right and an "Entfernen" context menu. Both removal routes capture the
        /// same panel and path and call RemoveFileItem.
        /// </summary>
        private void AddFileToLayoutPanel(string filePath)
        {
            int itemWidth = GetItemWidth();

            var filePanel = new Panel
            {
                Width = itemWidth,
                Height = 24,
                Margin = new Padding(2, 2, 2, 2),
                BackColor = Color.FromArgb(245, 247, 250),
                Tag = filePath
            };

            // Subtracting 1 keeps the right and bottom border lines inside the panel's bounds.
            filePanel.Paint += (s, e) =>
            {
                using (var pen = new Pen(Color.FromArgb(218, 224, 233), 1))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, filePanel.Width - 1, filePanel.Height - 1);
                }
            };

            var fileLabel = new Label
            {
                Text = Path.GetFileName(filePath),
                AutoEllipsis = true,
                AutoSize = false,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 9F, FontStyle.Regular),
                ForeColor = Color.FromArgb(40, 40, 40),
                Padding = new Padding(6, 0, 0, 0),
                Tag = filePath
            };
            var contextMenu = new ContextMenuStrip();
            var removeMenuItem = new ToolStripMenuItem("Entfernen");
            removeMenuItem.Click += (s, e) => RemoveFileItem(filePanel, filePath);
            contextMenu.Items.Add(removeMenuItem);

            filePanel.ContextMenuStrip = contextMenu;
            fileLabel.ContextMenuStrip = contextMenu;

            var btnRemove = new Button
            {
                Text = "✕",
                Width = 24,
                Dock = DockStyle.Right,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8F, FontStyle.Bold),
                ForeColor = Color.FromArgb(150, 150, 150),
                Cursor = Cursors.Hand
            };
            btnRemove.FlatAppearance.BorderSize = 0;
            btnRemove.FlatAppearance.MouseOverBackColor = Color.FromArgb(232, 17, 35);
            btnRemove.MouseEnter += (s, e) => btnRemove.ForeColor = Color.White;
            btnRemove.MouseLeave += (s, e) => btnRemove.ForeColor = Color.FromArgb(150, 150, 150);

            btnRemove.Click += (s, e) => RemoveFileItem(filePanel, filePath);

            // The hover handlers go on both panel and label because the label fills the panel and
            // would otherwise take every mouse event.
            EventHandler onHover = (s, e) => filePanel.BackColor = Color.FromArgb(235, 240, 248);
            EventHandler onLeave = (s, e) => filePanel.BackColor = Color.FromArgb(245, 247, 250);

            filePanel.MouseEnter += onHover;
            filePanel.MouseLeave += onLeave;
            fileLabel.MouseEnter += onHover;
            fileLabel.MouseLeave += onLeave;

            filePanel.Controls.Add(fileLabel);
            filePanel.Controls.Add(btnRemove);
            filesFlowLayoutPanel.Controls.Add(filePanel);
        }

        /// <summary>
        /// Client width minus 5, never below 100. Example: 306 gives 301, while 80 gives 100.
        /// </summary>
        private int GetItemWidth()
        {
            return Math.Max(filesFlowLayoutPanel.ClientSize.Width - 5, 100);
        }

        /// <summary>
        /// Layout is suspended so that resizing every row triggers one relayout instead of one per
        /// row.
        /// </summary>
        private void AdjustPanelWidths()
        {
            filesFlowLayoutPanel.SuspendLayout();
            int w = GetItemWidth();
            foreach (Control c in filesFlowLayoutPanel.Controls)
                c.Width = w;
            filesFlowLayoutPanel.ResumeLayout();
        }

        /// <summary>
        /// Removes the path and its row and disposes the row along with its child controls. Widths
        /// are then recomputed so the remaining rows follow any change in client width.
        /// </summary>
        private void RemoveFileItem(Control panelItem, string filePath)
        {
            _selectedFilePaths.Remove(filePath);
            filesFlowLayoutPanel.Controls.Remove(panelItem);
            panelItem.Dispose();
            AdjustPanelWidths();
        }

        private void ClearAllFiles()
        {
            _selectedFilePaths.Clear();
            filesFlowLayoutPanel.Controls.Clear();
        }

        /// <summary>
        /// Each validation failure shows a warning and returns before the button is disabled. The
        /// checks need a nonzero serial number, an existing receive folder and at least one
        /// selected file.
        /// </summary>
        private async void btnSubmit_Click(object sender, EventArgs e)
        {
            string username = AppSettings.EldaSerialNumber.ToString();
            string outputDirectory = AppSettings.ReceiveFolderPath;

            if (AppSettings.EldaSerialNumber == 0)
            {
                MessageBox.Show("Bitte geben Sie eine gültige ELDA Seriennummer in den Einstellungen ein.", "Fehlende Einstellung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrWhiteSpace(outputDirectory) || !Directory.Exists(outputDirectory))
            {
                MessageBox.Show("Der Zielordner für empfangene Dateien existiert nicht. Bitte überprüfen Sie die Einstellungen.", "Ungültiger Pfad", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (_selectedFilePaths.Count == 0)
            {
                MessageBox.Show("Bitte wählen Sie mindestens eine zu sendende Datei aus.", "Keine Datei", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Disabling the button prevents a second run from starting while this one is awaited.
            btnSubmit.Enabled = false;
            _uploadProgressPercent = 0;
            btnSubmit.Invalidate();

            // Both Progress objects are created on the UI thread, so their callbacks run there.
            // That lets the worker safely cause Invalidate and log calls on the control.
            var logger = new Progress<string>(message => {
                Debug.WriteLine($"[{DateTime.Now:HH:mm:ss}] {message}");
                AppLog.Write(message);
            });
            var progressHandler = new Progress<int>(percent => {
                _uploadProgressPercent = percent;
                btnSubmit.Invalidate();
            });

            var service = new EldaService();
            // A snapshot is taken because _selectedFilePaths is later cleared and can change
            // through row removal while the worker runs.
            var filesToProcess = new List<string>(_selectedFilePaths);

            try
            {
                // Exceptions from ProcessFiles or from loading the password hash surface at this
                // await and reach the outer catch.
                var downloadedFilesMap = await Task.Run(() => service.ProcessFiles(
                    AppSettings.EldaHost, AppSettings.EldaPort, username,
                    CredentialUtils.LoadPasswordHash(),
                    filesToProcess, outputDirectory, logger, progressHandler));

                // A result with zero downloaded files is treated as a failure even when no
                // exception was thrown.
                int totalDownloadedFiles = downloadedFilesMap.Values.Sum(list => list.Count);

                if (totalDownloadedFiles > 0)
                {
                    // Mapping errors are only logged, so moving files and the success display
                    // still happen.
                    try
                    {
                        // Record mappings to JSON
                        string mappingFile = AppSettings.MappingJsonFileName ?? "file_mappings.json";
                        // A blank setting falls back to the default file name, which is resolved
                        // next to the executable.
                        if (string.IsNullOrWhiteSpace(mappingFile)) mappingFile = "file_mappings.json";

                        string mappingFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mappingFile);
                        var mapperService = new FileMapperService(mappingFilePath);

                        foreach (var kvp in downloadedFilesMap)
                        {
                            string sentPath = kvp.Key;
                            var downloadedPaths = kvp.Value;

                            // Example: a sent file named abc_12345_x.txt gives "12345", and a
                            // download named mb_678.xml gives "678". Only the first mb_ file per
                            // sent file is recorded, and sent files without one get no entry.
                            string rechnungsNr = ExtractRechnungsNr(Path.GetFileNameWithoutExtension(sentPath));
                            var mbFile = downloadedPaths.FirstOrDefault(path => Path.GetFileName(path).StartsWith("mb_", StringComparison.OrdinalIgnoreCase));
                            if (mbFile != null)
                            {
                                string protokollNr = ExtractProtokollNr(Path.GetFileName(mbFile));
                                await mapperService.RecordSentFileAsync(rechnungsNr, protokollNr, DateTime.Now);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Write(ex, "Could not record file mappings to JSON");
                    }

                    // Handle sent files
                    string sentFolder = AppSettings.SentFolderPath;
                    if (!string.IsNullOrWhiteSpace(sentFolder))
                    {
                        Directory.CreateDirectory(sentFolder);
                        foreach (var sourceFile in filesToProcess)
                        {
                            // A file is moved only if it still exists and its exact path is a key
                            // in the map with at least one download. Copy with overwrite followed
                            // by delete replaces any same-named file in the sent folder. If the
                            // copy throws, the delete is skipped and the source stays where it is.
                            if (File.Exists(sourceFile) && downloadedFilesMap.TryGetValue(sourceFile, out var downloaded) && downloaded.Count > 0)
                            {
                                try
                                {
                                    string fileName = Path.GetFileName(sourceFile);
                                    string destPath = Path.Combine(sentFolder, fileName);

                                    // Overwrite if already exists
                                    File.Copy(sourceFile, destPath, true);
                                    File.Delete(sourceFile);
                                }
                                catch (Exception ex)
                                {
                                    AppLog.Write(ex, "Could not move/delete source file");
                                }
                            }
                        }
                    }

                    // The list is cleared only after the moves, because those use the snapshot
                    // rather than _selectedFilePaths.
                    successLabel.ForeColor = Color.Green;
                    successLabel.Text = $"{totalDownloadedFiles} Datei(en) heruntergeladen";
                    successLabel.Visible = true;
                    ClearAllFiles();

                    // Delete elda.ret if exists
                    try
                    {
                        // This cleanup has its own try block so that a locked or undeletable file
                        // does not stop the output folder from opening.
                        string retFilePath = Path.Combine(outputDirectory, "elda.ret");
                        if (File.Exists(retFilePath))
                        {
                            File.Delete(retFilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Write(ex, "Could not delete elda.ret");
                    }

                    // Shell-executes the folder path, which opens it in the system's file browser.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = outputDirectory,
                        UseShellExecute = true,
                        Verb = "open"
                    });

                    MessageBox.Show("Übertragung erfolgreich abgeschlossen!", "Erfolg", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // Reached when the service finished without error but returned no downloads.
                    successLabel.ForeColor = Color.DarkRed;
                    successLabel.Text = "Übertragung fehlgeschlagen";
                    successLabel.Visible = true;

                    MessageBox.Show("Die Übertragung ist fehlgeschlagen. Bitte überprüfen Sie Ihre Verbindungsdetails.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled inside, including failures creating the sent folder
                // or opening the output folder.
                MessageBox.Show("Fehler bei der Ausführung: " + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The finally block always runs, so the button is cleared and enabled again after
                // success, failure or exception.
                _uploadProgressPercent = 0;
                btnSubmit.Invalidate();
                btnSubmit.Enabled = true;
            }
        }

        /// <summary>
        /// Returns the text between the first and second underscore. Example: "abc_12345_x" gives
        /// "12345" and "abc_12345" gives "12345". With no underscore, or one only at the end, the
        /// whole name comes back unchanged.
        /// </summary>
        private static string ExtractRechnungsNr(string sentFileName)
        {
            int firstUnderscore = sentFileName.IndexOf('_');
            if (firstUnderscore == -1 || firstUnderscore == sentFileName.Length - 1) return sentFileName;

            string afterFirst = sentFileName.Substring(firstUnderscore + 1);
            int secondUnderscore = afterFirst.IndexOf('_');
            return secondUnderscore != -1 ? afterFirst.Substring(0, secondUnderscore) : afterFirst;
        }

        /// <summary>
        /// Drops the extension and a leading "mb_" in any letter case. Example: "MB_42.txt" gives
        /// "42", while "other.txt" gives "other".
        /// </summary>
        private static string ExtractProtokollNr(string receivedFileName)
        {
            string name = Path.GetFileNameWithoutExtension(receivedFileName);
            if (name.StartsWith("mb_", StringComparison.OrdinalIgnoreCase))
            {
                return name.Substring(3);
            }
            return name;
        }

        private void tableLayoutPanel_Paint(object? sender, PaintEventArgs e)
        {
        }

        private void filesFlowLayoutPanel_Paint(object? sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// The components container is disposed only on an explicit Dispose, not during
        /// finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btnFileSelect = new System.Windows.Forms.Button();
            this.labelTitle = new System.Windows.Forms.Label();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.successLabel = new System.Windows.Forms.Label();
            this.filesFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // tableLayoutPanel
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel.Controls.Add(this.btnFileSelect, 2, 3);
            this.tableLayoutPanel.Controls.Add(this.labelTitle, 2, 1);
            this.tableLayoutPanel.Controls.Add(this.btnSubmit, 2, 4);
            this.tableLayoutPanel.Controls.Add(this.successLabel, 2, 5);
            this.tableLayoutPanel.Controls.Add(this.filesFlowLayoutPanel, 1, 2);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 7;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(484, 435);
            this.tableLayoutPanel.TabIndex = 4;
            this.tableLayoutPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel_Paint);
            // btnFileSelect
            this.btnFileSelect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFileSelect.ForeColor = System.Drawing.SystemColors.MenuText;
            this.btnFileSelect.Location = new System.Drawing.Point(144, 285);
            this.btnFileSelect.Name = "btnFileSelect";
            this.btnFileSelect.Size = new System.Drawing.Size(194, 44);
            this.btnFileSelect.TabIndex = 0;
            this.btnFileSelect.Text = "Dateien auswählen";
            this.btnFileSelect.UseVisualStyleBackColor = true;
            this.btnFileSelect.Click += new System.EventHandler(this.btnFileSelect_Click);
            // labelTitle
            this.labelTitle.AutoSize = true;
            this.labelTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.labelTitle.Location = new System.Drawing.Point(144, 15);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(194, 110);
            this.labelTitle.TabIndex = 2;
            this.labelTitle.Text = "LORDEREL ELDA Software";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // btnSubmit
            this.btnSubmit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSubmit.Location = new System.Drawing.Point(144, 335);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(194, 44);
            this.btnSubmit.TabIndex = 1;
            this.btnSubmit.Text = "Hochladen";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // successLabel
            this.successLabel.AutoSize = true;
            this.successLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.successLabel.ForeColor = System.Drawing.Color.Green;
            this.successLabel.Location = new System.Drawing.Point(144, 382);
            this.successLabel.Name = "successLabel";
            this.successLabel.Size = new System.Drawing.Size(194, 20);
            this.successLabel.TabIndex = 3;
            this.successLabel.Text = "x Dateien heruntergeladen";
            this.successLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.successLabel.Visible = false;
            // filesFlowLayoutPanel
            this.filesFlowLayoutPanel.AutoScroll = true;
            this.tableLayoutPanel.SetColumnSpan(this.filesFlowLayoutPanel, 3);
            this.filesFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.filesFlowLayoutPanel.Location = new System.Drawing.Point(88, 128);
            this.filesFlowLayoutPanel.Name = "filesFlowLayoutPanel";
            this.filesFlowLayoutPanel.Size = new System.Drawing.Size(306, 151);
            this.filesFlowLayoutPanel.TabIndex = 4;
            this.filesFlowLayoutPanel.WrapContents = false;
            this.filesFlowLayoutPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.filesFlowLayoutPanel_Paint);
            // MainUserControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "MainUserControl";
            this.Size = new System.Drawing.Size(484, 435);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
