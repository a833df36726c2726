using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the exit page.
    /// </summary>
    public partial class ExitView : UserControl
    {
        public ExitView()
        {
            InitializeComponent();
        }
    }
}
