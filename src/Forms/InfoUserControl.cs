/*
 * Shows a fixed info page with the product name and assembly version stacked in a top-down panel.
 * The back button only raises BackRequested, so the hosting form must hide or swap the control
 * itself.
 */
using System.Reflection;
using System.Windows.Forms;

namespace BRIROZA.Forms
{
    /// <summary>
    /// Overlay-View "Info": Programmname und Version, "Zurück" kehrt zum aktiven Tab zurück.
    /// </summary>
    public class InfoUserControl : UserControl
    {
        /// <summary>
        /// Stays null here, so Dispose only passes on to the base class.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private FlowLayoutPanel flowLayoutPanel1;

        public event EventHandler? BackRequested;

        public InfoUserControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the panel that BuildInfo fills.
            BuildInfo();
        }

        private void BuildInfo()
        {
            var lblName = new Label
            {
                Text = "LORDEREL ELDA FTPS",
                Font = new System.Drawing.Font("Segoe UI", 14, System.Drawing.FontStyle.Bold),
                AutoSize = true,
                Margin = new Padding(4, 12, 3, 4)
            };
            // When the assembly carries no version, the null concatenates as empty and the label
            // reads just Version.
            var lblVersion = new Label
            {
                Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version,
                AutoSize = true,
                Margin = new Padding(4, 4, 3, 4)
            };
            var btnBack = new Button { Text = "Zurück", Width = 120, Height = 32, Margin = new Padding(4, 15, 3, 10), Cursor = Cursors.Hand };
            btnBack.Click += (s, e) => { BackRequested?.Invoke(this, EventArgs.Empty); };

            // The order of adding is the order shown, since the panel flows top-down without
            // wrapping.
            flowLayoutPanel1.Controls.Add(lblName);
            flowLayoutPanel1.Controls.Add(lblVersion);
            flowLayoutPanel1.Controls.Add(btnBack);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            flowLayoutPanel1 = new FlowLayoutPanel();
            SuspendLayout();
            flowLayoutPanel1.Dock = DockStyle.Fill;
            flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.WrapContents = false;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(flowLayoutPanel1);
            Name = "InfoUserControl";
            Size = new System.Drawing.Size(504, 449);
            ResumeLayout(false);
        }
    }
}
