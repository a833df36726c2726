using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the fatal error page.
    /// </summary>
    public partial class FatalErrorView : UserControl
    {
        public FatalErrorView()
        {
            InitializeComponent();
        }
    }
}
