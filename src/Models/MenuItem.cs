/*
 * Describes one menu strip overlay by holding its title, a factory for its UserControl, the
 * instance MainForm caches after the first opening, and its menu entry.
 */
using System.Windows.Forms;

namespace BRIROZA
{
    /// <summary>
    /// Overlay-Modell für das MenuStrip (z.B. Einstellungen, Info).
    /// </summary>
    public class MenuItem
    {
        public string Title { get; }
        public Func<UserControl> ViewFactory { get; }

        public UserControl? ViewInstance { get; set; }

        public ToolStripMenuItem? ToolStripMenuItem { get; set; }

        public MenuItem(string title, Func<UserControl> viewFactory)
        {
            Title = title;
            ViewFactory = viewFactory;
        }
    }
}
