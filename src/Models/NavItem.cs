/*
 * Describes one navigation tab by holding its title, a factory for its UserControl, the instance
 * MainForm caches after first activation, and the button MainForm restyles.
 */
using System.Windows.Forms;

namespace BRIROZA
{
    /// <summary>
    /// Tab-Modell für die NavBar (Buttons + Content).
    /// </summary>
    public class NavItem
    {
        public string Title { get; }
        public Func<UserControl> ViewFactory { get; }

        public UserControl? ViewInstance { get; set; }
        public Button? NavButton { get; set; }

        public NavItem(string title, Func<UserControl> viewFactory)
        {
            Title = title;
            ViewFactory = viewFactory;
        }
    }
}
