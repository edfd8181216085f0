/*
 * Builds a settings screen at runtime from a fixed list of definitions, stacking category headings
 * and label/input rows in a top-down flow panel, then fills the inputs from AppSettings. Each
 * row's input control is stored under the setting's display name, and SetInputValue and
 * GetInputValue look controls up by that name and branch on the control type, so the name strings
 * must match across definitions, loading and saving. Save writes the inputs back to AppSettings
 * and then runs an authentication check. Test hashes the password and runs a connection test off
 * the UI thread. A placeholder stands in for a stored password and is never handed on as a
 * password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRIROZA.Utils;

namespace BRIROZA.Forms
{
    public class SettingsUserControl : UserControl
    {
        /// <summary>
        /// Shown in the password box when a stored hash exists; Save and Test compare against it to
        /// tell an untouched box from a newly typed password.
        /// </summary>
        private const string PasswordPlaceholder = "********";

        /// <summary>
        /// Kept as a field because BtnTest_Click disables and re-enables it; it is created in
        /// BuildDynamicSettings, not in InitializeComponent.
        /// </summary>
        private Button btnTest;
        private System.ComponentModel.IContainer? components = null;
        private FlowLayoutPanel flowLayoutPanel1;

        /// <summary>
        /// Keyed by SettingItem.Name; the indexer assignment in CreateSettingRow means a duplicate
        /// name replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, Control> _settingInputs = new();
        /// <summary>
        /// Raised by the Zurück button; this control does no navigation itself.
        /// </summary>
        public event EventHandler? BackRequested;

        /// <summary>
        /// The order matters: InitializeComponent creates flowLayoutPanel1 before the handler is
        /// attached, and BuildDynamicSettings fills _settingInputs before LoadCurrentSettingsToUI,
        /// whose lookups would otherwise silently do nothing.
        /// </summary>
        public SettingsUserControl()
        {
            InitializeComponent();
            flowLayoutPanel1.SizeChanged += FlowLayoutPanel1_SizeChanged;
            BuildDynamicSettings(GetSettingDefinitions());
            LoadCurrentSettingsToUI();
        }

        /// <summary>
        /// Name is both the label text and the dictionary key; the constraint keys read later are
        /// "MaxLength", "Min", "Max" and "Filter", and only the password sets one, limiting it to
        /// 32 characters.
        /// </summary>
        private List<SettingItem> GetSettingDefinitions()
        {
            return new List<SettingItem>
            {
                new SettingItem { Name = "Ordner für zu sendende Dateien", Category = "Ordner", Type = SettingType.Folder },
                new SettingItem { Name = "Ordner für empfangene Dateien", Category = "Ordner", Type = SettingType.Folder },
                new SettingItem { Name = "Ordner für gesendete Dateien", Category = "Ordner", Type = SettingType.Folder },
                new SettingItem { Name = "ELDA Seriennummer", Category = "Verbindung", Type = SettingType.Number },
                new SettingItem { Name = "ELDA Passwort", Category = "Verbindung", Type = SettingType.Password, Constraints = new Dictionary<string, object> { { "MaxLength", 32 } } }
            };
        }

        private void BuildDynamicSettings(List<SettingItem> settings)
        {
            flowLayoutPanel1.SuspendLayout();
            // Clearing both the panel and the dictionary lets a second call rebuild the screen
            // instead of adding duplicate rows.
            flowLayoutPanel1.Controls.Clear();
            _settingInputs.Clear();

            // GroupBy keeps the order in which categories first appear, so "Ordner" comes before
            // "Verbindung", and items keep their order within each group.
            var groupedByCategory = settings.GroupBy(s => s.Category);

            foreach (var group in groupedByCategory)
            {
                var categoryLabel = new Label
                {
                    Text = group.Key,
                    Font = new System.Drawing.Font("Segoe UI", 10, System.Drawing.FontStyle.Bold),
                    AutoSize = true,
                    Margin = new Padding(4, 12, 3, 4)
                };
                flowLayoutPanel1.Controls.Add(categoryLabel);

                foreach (var setting in group)
                {
                    var panel = CreateSettingRow(setting);
                    flowLayoutPanel1.Controls.Add(panel);
                }
            }

            // Three near-equal columns; buttons are added Back, Test, Save from left to right.
            var buttonPanel = new TableLayoutPanel
            {
                ColumnCount = 3,
                RowCount = 1,
                Height = 40,
                Margin = new Padding(3, 15, 3, 10)
            };
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34f));

            var btnSave = new Button { Text = "Speichern", Dock = DockStyle.Fill, Margin = new Padding(0, 0, 5, 0), Cursor = Cursors.Hand };
            btnSave.Click += BtnSave_Click;
            btnTest = new Button { Text = "Verbindungstest", Dock = DockStyle.Fill, Margin = new Padding(0, 0, 5, 0), Cursor = Cursors.Hand };
            btnTest.Click += BtnTest_Click;
            var btnBack = new Button { Text = "Zurück", Dock = DockStyle.Fill, Margin = new Padding(5, 0, 0, 0), Cursor = Cursors.Hand };
            btnBack.Click += (s, e) => { BackRequested?.Invoke(this, EventArgs.Empty); };

            buttonPanel.Controls.Add(btnBack, 0, 0);
            buttonPanel.Controls.Add(btnTest, 1, 0);
            buttonPanel.Controls.Add(btnSave, 2, 0);
            flowLayoutPanel1.Controls.Add(buttonPanel);

            flowLayoutPanel1.ResumeLayout();
            // Run after ResumeLayout so the new rows get the current width at once; the
            // SizeChanged handler only covers later resizes.
            UpdateRowWidths();
        }

        /// <summary>
        /// Two columns: the label sizes to its text and the input takes all remaining width.
        /// </summary>
        private TableLayoutPanel CreateSettingRow(SettingItem setting)
        {
            var rowPanel = new TableLayoutPanel
            {
                ColumnCount = 2,
                RowCount = 1,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(3, 4, 3, 4)
            };

            rowPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            rowPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            var label = new Label
            {
                Text = setting.Name + ":",
                AutoSize = true,
                Dock = DockStyle.Fill,
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                ForeColor = System.Drawing.SystemColors.ControlText
            };
            rowPanel.Controls.Add(label, 0, 0);

            Control inputControl = CreateInputControl(setting);
            rowPanel.Controls.Add(inputControl, 1, 0);

            _settingInputs[setting.Name] = inputControl;
            return rowPanel;
        }

        /// <summary>
        /// Folder and File share a panel whose first child is the TextBox; SetInputValue and
        /// GetInputValue read Controls[0], so the add order below must keep the TextBox first.
        /// </summary>
        private Control CreateInputControl(SettingItem setting)
        {
            switch (setting.Type)
            {
                case SettingType.Folder:
                case SettingType.File:
                    var pathPanel = new TableLayoutPanel
                    {
                        ColumnCount = 2,
                        RowCount = 1,
                        Dock = DockStyle.Fill,
                        AutoSize = true,
                        Margin = new Padding(0)
                    };
                    pathPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    pathPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 32));

                    var pathBox = new TextBox { Dock = DockStyle.Fill, Margin = new Padding(0, 0, 2, 0), Width = 20000 };
                    var btnBrowse = new Button
                    {
                        Text = "📁",
                        Font = new System.Drawing.Font("Segoe UI", 9f),
                        Dock = DockStyle.Fill,
                        Margin = new Padding(0),
                        Cursor = Cursors.Hand
                    };
                    btnBrowse.Click += (s, e) => 
                    {
                        if (setting.Type == SettingType.Folder)
                        {
                            using var folderDialog = new FolderBrowserDialog();
                            if (folderDialog.ShowDialog() == DialogResult.OK)
                            {
                                pathBox.Text = folderDialog.SelectedPath;
                            }
                        }
                        else
                        {
                            using var fileDialog = new OpenFileDialog();
                            // A "Filter" constraint is passed as text to the dialog; without one
                            // the dialog's default filter applies.
                            if (setting.Constraints.TryGetValue("Filter", out var filter))
                            {
                                fileDialog.Filter = filter.ToString();
                            }
                            if (fileDialog.ShowDialog() == DialogResult.OK)
                            {
                                pathBox.Text = fileDialog.FileName;
                            }
                        }
                    };
                    pathPanel.Controls.Add(pathBox, 0, 0);
                    pathPanel.Controls.Add(btnBrowse, 1, 0);
                    return pathPanel;

                case SettingType.Password:
                    var pwdBox = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true, Width = 20000 };
                    // Clears the placeholder on focus so a new password is typed into an empty box
                    // rather than appended to the asterisks.
                    pwdBox.Enter += (s, e) =>
                    {
                        if (pwdBox.Text == PasswordPlaceholder) pwdBox.Text = string.Empty;
                    };
                    // Restores the placeholder only when the box is left blank and a stored hash
                    // exists; a blank box is then skipped by Save, so the stored password stays as
                    // it was.
                    pwdBox.Leave += (s, e) =>
                    {
                        if (string.IsNullOrWhiteSpace(pwdBox.Text) && !string.IsNullOrEmpty(Utils.CredentialUtils.LoadPasswordHash()))
                        {
                            pwdBox.Text = PasswordPlaceholder;
                        }
                    };
                    ApplyTextConstraints(pwdBox, setting.Constraints);
                    return pwdBox;

                // Maximum is set before the optional Min/Max overrides; Minimum stays at the
                // NumericUpDown default of 0 unless "Min" is given.
                case SettingType.Number:
                    var numUpDown = new NumericUpDown
                    {
                        Dock = DockStyle.Fill,
                        Maximum = 999999999,
                        Width = 20000,
                        Increment = 1
                    };
                    if (setting.Constraints.TryGetValue("Min", out var min)) numUpDown.Minimum = Convert.ToDecimal(min);
                    if (setting.Constraints.TryGetValue("Max", out var max)) numUpDown.Maximum = Convert.ToDecimal(max);
                    return numUpDown;

                case SettingType.Boolean:
                    return new CheckBox { Dock = DockStyle.Left, AutoSize = true };

                case SettingType.Text:
                default:
                    var txtBox = new TextBox { Dock = DockStyle.Fill, Width = 20000 };
                    ApplyTextConstraints(txtBox, setting.Constraints);
                    return txtBox;
            }
        }

        private void ApplyTextConstraints(TextBox txtBox, Dictionary<string, object> constraints)
        {
            if (constraints.TryGetValue("MaxLength", out var maxLen))
            {
                txtBox.MaxLength = Convert.ToInt32(maxLen);
            }
        }

        private void LoadCurrentSettingsToUI()
        {
            SetInputValue("Ordner für zu sendende Dateien", AppSettings.SendFolderPath);
            SetInputValue("Ordner für empfangene Dateien", AppSettings.ReceiveFolderPath);
            SetInputValue("Ordner für gesendete Dateien", AppSettings.SentFolderPath);
            SetInputValue("ELDA Seriennummer", AppSettings.EldaSerialNumber);
            
            // Set placeholder for password box if a password hash is stored
            if (!string.IsNullOrEmpty(Utils.CredentialUtils.LoadPasswordHash()))
            {
                SetInputValue("ELDA Passwort", PasswordPlaceholder);
            }
        }

        /// <summary>
        /// Names without a registered control are ignored. Strings go into the TextBox, or into the
        /// path panel's TextBox; null becomes an empty string.
        /// </summary>
        private void SetInputValue(string name, object? value)
        {
            if (!_settingInputs.TryGetValue(name, out var control)) return;

            if (control is TableLayoutPanel pathPanel)
            {
                if (pathPanel.Controls[0] is TextBox txtBox)
                    txtBox.Text = value?.ToString() ?? string.Empty;
            }
            else if (control is TextBox txtBox)
            {
                txtBox.Text = value?.ToString() ?? string.Empty;
            }
            else if (control is NumericUpDown numUpDown)
            {
                decimal val;
                // A value that cannot be converted falls back to Minimum, and the clamping below
                // keeps Value in range so assigning it does not throw; for example, 1234567890
                // becomes 999999999.
                try { val = Convert.ToDecimal(value ?? 0); } catch { val = numUpDown.Minimum; }
                if (val < numUpDown.Minimum) val = numUpDown.Minimum;
                if (val > numUpDown.Maximum) val = numUpDown.Maximum;
                numUpDown.Value = val;
            }
            else if (control is CheckBox checkBox)
            {
                checkBox.Checked = Convert.ToBoolean(value ?? false);
            }
        }

        /// <summary>
        /// async void so the authentication call can be awaited from the click handler. Folder
        /// paths and the serial number are written to AppSettings before authentication, so they
        /// are already set even if the check fails.
        /// </summary>
        private async void BtnSave_Click(object? sender, EventArgs e)
        {
            AppSettings.SendFolderPath = GetInputValue("Ordner für zu sendende Dateien")?.ToString() ?? string.Empty;
            AppSettings.ReceiveFolderPath = GetInputValue("Ordner für empfangene Dateien")?.ToString() ?? string.Empty;
            AppSettings.SentFolderPath = GetInputValue("Ordner für gesendete Dateien")?.ToString() ?? string.Empty;
            // The number input yields a decimal, so this parses its text, e.g. "12345" gives
            // 12345; if the parse fails, 0 is stored.
            if (long.TryParse(GetInputValue("ELDA Seriennummer")?.ToString() ?? string.Empty, out var sn))
            {
                AppSettings.EldaSerialNumber = sn;
            }
            else
            {
                AppSettings.EldaSerialNumber = 0;
            }
            
            var passwordInput = GetInputValue("ELDA Passwort")?.ToString() ?? string.Empty;
            // Only a newly typed password is passed on; an empty box or the placeholder leaves the
            // stored hash alone.
            if (!string.IsNullOrEmpty(passwordInput) && passwordInput != PasswordPlaceholder)
            {
                Utils.CredentialUtils.SavePasswordHash(passwordInput);
            }

            Services.AppLog.Write("Checking LORDEREL authentication.");
            bool isAuthenticated = await Services.LORDERELAuthenticationService.AuthenticateAsync(AppSettings.EldaSerialNumber.ToString());
            // A failed check ends the whole application, not just this screen, and the success
            // message is not shown.
            if(!isAuthenticated)
            {
                Services.AppLog.Write("Authentication failed. Exiting application.");
                Application.Exit();            
                return;
            }

            // Puts the stored serial number back into the box so it shows the value that was
            // saved.
            SetInputValue("ELDA Seriennummer", AppSettings.EldaSerialNumber);
            Services.AppLog.Write("Authentication successful. Settings saving...");

            MessageBox.Show("Einstellungen erfolgreich gespeichert!", "Erfolg", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private async void BtnTest_Click(object? sender, EventArgs e)
        {
            // The serial text comes from the decimal Value, so a box left at zero gives "0", which
            // the check below rejects.
            string serialStr = GetInputValue("ELDA Seriennummer")?.ToString() ?? string.Empty;
            string password = GetInputValue("ELDA Passwort")?.ToString() ?? string.Empty;

            if (string.IsNullOrWhiteSpace(serialStr) || serialStr == "0")
            {
                MessageBox.Show("Bitte geben Sie eine gültige ELDA Seriennummer ein.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string sha512Hash = string.Empty;
            // A newly typed password is hashed with SHA-512; otherwise the stored hash is reused,
            // and if neither exists the user is asked to enter one.
            if (!string.IsNullOrEmpty(password) && password != PasswordPlaceholder)
            {
                sha512Hash = EldaFtpClient.App.Services.SecurityUtils.Sha512(password);
            }
            else
            {
                sha512Hash = Utils.CredentialUtils.LoadPasswordHash();
            }

            if (string.IsNullOrEmpty(sha512Hash))
            {
                MessageBox.Show("Bitte geben Sie ein ELDA Passwort ein.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The wait cursor is set and the button disabled before awaiting so a second click
            // cannot start another test; finally restores both even if the test throws.
            this.Cursor = Cursors.WaitCursor;
            try
            {
                btnTest.Enabled = false;
                var eldaService = new EldaFtpClient.App.Services.EldaService();
                // Task.Run keeps the UI thread free during the network call; a result of 0 counts
                // as success and any other value is shown as an error code.
                int result = await System.Threading.Tasks.Task.Run(() => eldaService.testConnection(
                    AppSettings.EldaHost, 
                    AppSettings.EldaPort, 
                    serialStr, 
                    sha512Hash, 
                    null));
                
                if (result == 0)
                {
                    MessageBox.Show("Verbindungstest erfolgreich!", "Erfolg", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show($"Verbindungstest fehlgeschlagen. Fehlercode: {result}", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim Verbindungstest:\n" + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                btnTest.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns a string for text and path inputs, a decimal for numbers, a bool for check
        /// boxes, and null for unknown names or other controls.
        /// </summary>
        private object? GetInputValue(string name)
        {
            if (!_settingInputs.TryGetValue(name, out var control)) return null;

            if (control is TableLayoutPanel pathPanel)
                return (pathPanel.Controls[0] as TextBox)?.Text;
            if (control is TextBox txtBox)
                return txtBox.Text;
            if (control is NumericUpDown numUpDown)
                return numUpDown.Value;
            if (control is CheckBox checkBox)
                return checkBox.Checked;

            return null;
        }

        private void FlowLayoutPanel1_SizeChanged(object? sender, EventArgs e)
        {
            UpdateRowWidths();
        }

        /// <summary>
        /// Each TableLayoutPanel and Button child gets the client width minus 20, e.g. 504 gives
        /// 484; category labels keep their auto size.
        /// </summary>
        private void UpdateRowWidths()
        {
            flowLayoutPanel1.SuspendLayout();
            int targetWidth = flowLayoutPanel1.ClientSize.Width - 20;

            foreach (Control control in flowLayoutPanel1.Controls)
            {
                if (control is TableLayoutPanel || control is Button)
                {
                    control.Width = targetWidth;
                }
            }
            flowLayoutPanel1.ResumeLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top-down flow without wrapping stacks every row in a single column, and Dock Fill makes
        /// the panel resize with this control, which fires SizeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            flowLayoutPanel1 = new FlowLayoutPanel();
            SuspendLayout();
            flowLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            flowLayoutPanel1.BackgroundImageLayout = ImageLayout.None;
            flowLayoutPanel1.Dock = DockStyle.Fill;
            flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new System.Drawing.Size(504, 449);
            flowLayoutPanel1.TabIndex = 0;
            flowLayoutPanel1.WrapContents = false;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Controls.Add(flowLayoutPanel1);
            Name = "SettingsUserControl";
            Size = new System.Drawing.Size(504, 449);
            ResumeLayout(false);
        }
    }
}
