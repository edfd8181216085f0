/*
 * Hosts the main window, which shows a menu strip whose entries open overlay views and a
 * navigation bar whose buttons switch tab views, with one view at a time inside panelMain. On load
 * it shows a warning strip when the configured host is the ELDA test server, rebuilds the menu
 * strip and nav bar from _menuItems and _navItems, and activates the first tab. Each item's
 * UserControl is built by its factory on first use and then kept on the item, so later switches
 * reuse the same instance and its state. Opening an overlay hides the nav bar, and a BackRequested
 * event on the overlay, if its type declares one, returns to the last activated tab.
 */
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BRIROZA.Forms;
using EldaFtpClient.App.Services;

namespace BRIROZA
{
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip;
        private ToolStripMenuItem einstellungenToolStripMenuItem;
        private ToolStripMenuItem infoToolStripMenuItem;
        private Panel panelNav;
        private Button btnNavUpload;
        private Button btnNavMeldebestaetigung;
        private Panel panelMain;
        private OpenFileDialog openFileDialog1;
        private Label testWarningLabel;

        /// <summary>
        /// Last tab shown by ActivateNavItem. It stays set while an overlay is open, so
        /// ReturnToActiveTab knows where to go back, and it is null only before the first
        /// activation.
        /// </summary>
        private NavItem? _activeNavItem;

        /// <summary>
        /// Extracts the icon associated with the running executable, using the main module path
        /// when Environment.ProcessPath is null. Returns null if no existing path is found or if
        /// extraction throws.
        /// </summary>
        public static Icon? GetAppIcon()
        {
            try
            {
                var procPath = Environment.ProcessPath ?? System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
                if (!string.IsNullOrEmpty(procPath) && File.Exists(procPath))
                {
                    return Icon.ExtractAssociatedIcon(procPath);
                }
            }
            catch { }
            
            return null;
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Activate();
            Focus();
        }
        /// <summary>
        /// Tab definitions. Array order sets button order from left to right, and the first entry
        /// is the start view opened in MainForm_Load.
        /// </summary>
        readonly NavItem[] _navItems = new[]
        {
            new NavItem("Dateiübertragung", () => new MainUserControl()),
            new NavItem("Meldebestätigungen", () => new MeldebestaetigungUserControl()),
        };

        /// <summary>
        /// Overlay definitions. Each one becomes one top-level menu strip entry, in this order.
        /// </summary>
        readonly MenuItem[] _menuItems = new[]
        {
            new MenuItem("Einstellungen", () => new SettingsUserControl()),
            new MenuItem("Info", () => new InfoUserControl()),
        };

        public MainForm()
        {
            Icon = GetAppIcon();
            
            InitializeComponent();
            // Set after InitializeComponent so that it replaces the Manual start position assigned
            // there.
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Handles the Load event wired in InitializeComponent. The nav bar must be built before
        /// ActivateNavItem runs, because the highlighting reads each item's NavButton, which
        /// BuildNavigationBar assigns.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            UpdateTestWarningLabel();
            BuildMenuStrip();
            BuildNavigationBar();

            // Einstiegsview (Reihenfolge in der Liste entscheidet)
            if (_navItems.Length > 0)
            {
                ActivateNavItem(_navItems[0]);
            }
        }

        /// <summary>
        /// Called only from MainForm_Load, so the label reflects the host configured at startup.
        /// </summary>
        private void UpdateTestWarningLabel()
        {
            if (EldaService.IsTestServer(AppSettings.EldaHost))
            {
                testWarningLabel.Text = "WARNUNG: Testserver aktiv (ftps-test.elda.at)";
                testWarningLabel.Visible = true;
                // Raises the label to the top of the z-order. panelMain spans y 55 to 461 and the
                // label spans 441 to 461, so the label is drawn over the overlapping strip.
                testWarningLabel.BringToFront();
            }
            else
            {
                testWarningLabel.Visible = false;
            }
        }

        // -------------------------
        // MenuStrip / NavBar Logik
        // -------------------------

        private void BuildMenuStrip()
        {
            // Drops the two designer-created entries, so the menu shows exactly the _menuItems
            // entries.
            menuStrip.Items.Clear();

            foreach (var item in _menuItems)
            {
                var tsmi = new ToolStripMenuItem(item.Title);
                // A C# foreach variable is fresh on each iteration, so each entry's click opens
                // its own item.
                tsmi.Click += (s, e) => OpenOverlayView(item);

                item.ToolStripMenuItem = tsmi;
                menuStrip.Items.Add(tsmi);
            }
        }

        private void BuildNavigationBar()
        {
            // Removes the designer's two buttons. The buttons built below replace them, and these
            // are the ones ActivateNavItem restyles.
            panelNav.Controls.Clear();

            // Buttons mit fester Breite nebeneinander anordnen
            int buttonWidth = 160;

            for (int i = 0; i < _navItems.Length; i++)
            {
                var item = _navItems[i];

                // Buttons are placed side by side. For example, the item at i = 1 goes to x = 160,
                // and the 32 px height matches the nav panel's height.
                var btn = new Button
                {
                    Text = item.Title,
                    Size = new Size(buttonWidth, 32),
                    Location = new Point(i * buttonWidth, 0),
                    FlatStyle = FlatStyle.Flat,
                    Cursor = Cursors.Hand,
                    Tag = item
                };
                btn.FlatAppearance.BorderSize = 0;
                btn.Click += (s, e) => ActivateNavItem(item);

                // Kept on the item so that ActivateNavItem can restyle this button.
                item.NavButton = btn;

                panelNav.Controls.Add(btn);
            }
        }

        /// <summary>
        /// Wechselt zu einem Tab (NavBar), inkl. Lazy Loading.
        /// </summary>
        private void ActivateNavItem(NavItem targetItem)
        {
            // Navleiste sichtbar (falls vorher ein Overlay-View aktiv war)
            panelNav.Visible = true;

            // Lazy Load: erstelle UserControl nur einmal
            if (targetItem.ViewInstance == null)
            {
                // The factory runs only on the first activation of this tab.
                targetItem.ViewInstance = targetItem.ViewFactory();
            }

            // Recorded before the view swap so that ReturnToActiveTab can restore this tab after
            // an overlay.
            _activeNavItem = targetItem;

            // Aktives View austauschen
            panelMain.Controls.Clear();
            targetItem.ViewInstance.Dock = DockStyle.Fill;
            // The previous view was only detached by Clear and stays cached on its item for reuse.
            panelMain.Controls.Add(targetItem.ViewInstance);

            // Spezialfall: der Meldebestätigungen-Tab lädt nach dem Wechsel seine Dateien
            if (targetItem.ViewInstance is MeldebestaetigungUserControl meldeControl)
            {
                // Runs on every activation, not only the first, so the file list is reloaded each
                // time the tab is shown.
                meldeControl.LoadFiles();
            }

            // Button-Highlighting aktualisieren
            foreach (var nav in _navItems)
            {
                if (nav.NavButton != null)
                {
                    bool isActive = nav == targetItem;
                    // The active button gets bold blue text and the others regular grey text, the
                    // same styling the designer gives the first tab.
                    nav.NavButton.Font = new Font("Segoe UI", 9f, isActive ? FontStyle.Bold : FontStyle.Regular);
                    nav.NavButton.ForeColor = isActive ? Color.FromArgb(0, 120, 215) : Color.FromArgb(80, 80, 80);
                }
            }
        }

        /// <summary>
        /// Öffnet eine Overlay-View (MenuStrip). Die NavBar wird dabei ausgeblendet.
        /// Overlay kommt von oben (im WinForms-Sinn: kommt in den MainPanel).
        /// </summary>
        private void OpenOverlayView(MenuItem menuItem)
        {
            // NavBar ausblenden => "von oben" überdeckt die View
            panelNav.Visible = false;

            // Detaches the current tab view, which stays cached on its NavItem, and leaves
            // _activeNavItem unchanged.
            panelMain.Controls.Clear();

            // Lazy Load + caching: Overlay-View nur einmal erstellen
            if (menuItem.ViewInstance == null)
            {
                menuItem.ViewInstance = menuItem.ViewFactory();
            }

            menuItem.ViewInstance.Dock = DockStyle.Fill;

            // BackRequested Event optional abonnieren (wenn vorhanden)
            var eventInfo = menuItem.ViewInstance.GetType().GetEvent("BackRequested");
            // Looked up by name through reflection, so an overlay opts in by declaring a public
            // BackRequested event of type EventHandler.
            if (eventInfo != null)
            {
                EventHandler handler = (s, args) =>
                {
                    // Going back through ActivateNavItem also makes the nav bar visible again.
                    ReturnToActiveTab();
                };

                // vorher entfernen (falls schon abonniert), dann erneut abonnieren
                eventInfo.RemoveEventHandler(menuItem.ViewInstance, handler);
                eventInfo.AddEventHandler(menuItem.ViewInstance, handler);
            }

            panelMain.Controls.Add(menuItem.ViewInstance);
        }

        /// <summary>
        /// Aus einer Overlay-View zurück zur aktiven NavBar-View.
        /// </summary>
        private void ReturnToActiveTab()
        {
            // Aktiver Tab = zuletzt über die NavBar aktivierter Eintrag
            var activeTab = _activeNavItem ?? _navItems[0];

            // Falls back to the first tab when no tab has been activated yet.
            ActivateNavItem(activeTab);
        }

        /// <summary>
        /// Disposes the components container if it is set, then the base form and its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It creates the static menu entries and two nav buttons, which
        /// MainForm_Load clears and rebuilds, and places panelMain below the 55 px taken by the
        /// menu and nav bar.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            menuStrip = new MenuStrip();
            einstellungenToolStripMenuItem = new ToolStripMenuItem();
            infoToolStripMenuItem = new ToolStripMenuItem();
            panelNav = new Panel();
            btnNavUpload = new Button();
            btnNavMeldebestaetigung = new Button();
            panelMain = new Panel();
            openFileDialog1 = new OpenFileDialog();
            testWarningLabel = new Label();
            menuStrip.SuspendLayout();
            panelNav.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip
            // 
            menuStrip.BackColor = SystemColors.ControlLight;
            menuStrip.Items.AddRange(new ToolStripItem[] { einstellungenToolStripMenuItem, infoToolStripMenuItem });
            menuStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            menuStrip.Location = new Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Size = new Size(684, 23);
            menuStrip.TabIndex = 4;
            menuStrip.Text = "menuStrip";
            // 
            // einstellungenToolStripMenuItem
            // 
            einstellungenToolStripMenuItem.Name = "einstellungenToolStripMenuItem";
            einstellungenToolStripMenuItem.Size = new Size(90, 19);
            einstellungenToolStripMenuItem.Text = "Einstellungen";
            // 
            // infoToolStripMenuItem
            // 
            infoToolStripMenuItem.Name = "infoToolStripMenuItem";
            infoToolStripMenuItem.Size = new Size(40, 19);
            infoToolStripMenuItem.Text = "Info";
            // 
            // panelNav
            // 
            panelNav.BackColor = Color.FromArgb(240, 243, 246);
            panelNav.Controls.Add(btnNavUpload);
            panelNav.Controls.Add(btnNavMeldebestaetigung);
            panelNav.Dock = DockStyle.Top;
            panelNav.Location = new Point(0, 23);
            panelNav.Name = "panelNav";
            panelNav.Size = new Size(684, 32);
            panelNav.TabIndex = 6;
            // 
            // btnNavUpload
            // 
            btnNavUpload.Cursor = Cursors.Hand;
            btnNavUpload.FlatAppearance.BorderSize = 0;
            btnNavUpload.FlatStyle = FlatStyle.Flat;
            btnNavUpload.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            btnNavUpload.ForeColor = Color.FromArgb(0, 120, 215);
            btnNavUpload.Location = new Point(0, 0);
            btnNavUpload.Name = "btnNavUpload";
            btnNavUpload.Size = new Size(160, 32);
            btnNavUpload.TabIndex = 0;
            btnNavUpload.Text = "Dateiübertragung";
            btnNavUpload.UseVisualStyleBackColor = true;
            // 
            // btnNavMeldebestaetigung
            // 
            btnNavMeldebestaetigung.Cursor = Cursors.Hand;
            btnNavMeldebestaetigung.FlatAppearance.BorderSize = 0;
            btnNavMeldebestaetigung.FlatStyle = FlatStyle.Flat;
            btnNavMeldebestaetigung.Font = new Font("Segoe UI", 9f);
            btnNavMeldebestaetigung.ForeColor = Color.FromArgb(80, 80, 80);
            btnNavMeldebestaetigung.Location = new Point(160, 0);
            btnNavMeldebestaetigung.Name = "btnNavMeldebestaetigung";
            btnNavMeldebestaetigung.Size = new Size(160, 32);
            btnNavMeldebestaetigung.TabIndex = 1;
            btnNavMeldebestaetigung.Text = "Meldebestätigungen";
            btnNavMeldebestaetigung.UseVisualStyleBackColor = true;
            // 
            // panelMain
            // 
            panelMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelMain.Location = new Point(0, 55);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(684, 406);
            panelMain.TabIndex = 5;
            // 
            // openFileDialog1
            // 
            openFileDialog1.FileName = "openFileDialog1";
            // 
            // testWarningLabel
            // 
            testWarningLabel.BackColor = Color.Gold;
            testWarningLabel.Dock = DockStyle.Bottom;
            testWarningLabel.ForeColor = Color.Black;
            testWarningLabel.Location = new Point(0, 441);
            testWarningLabel.Name = "testWarningLabel";
            testWarningLabel.Size = new Size(684, 20);
            testWarningLabel.TabIndex = 0;
            testWarningLabel.Text = "Warning Label, loaded on program start";
            testWarningLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(7f, 15f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(684, 461);
            Controls.Add(testWarningLabel);
            Controls.Add(panelMain);
            Controls.Add(panelNav);
            Controls.Add(menuStrip);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = menuStrip;
            MinimumSize = new Size(350, 400);
            Name = "MainForm";
            StartPosition = FormStartPosition.Manual;
            Text = "LORDEREL ELDA FTPS";
            Load += MainForm_Load;
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            panelNav.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
