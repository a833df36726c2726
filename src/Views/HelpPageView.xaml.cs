using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the help page.
    /// </summary>
    public partial class HelpPageView : UserControl
    {
        public HelpPageView()
        {
            InitializeComponent();
        }
    }
}
