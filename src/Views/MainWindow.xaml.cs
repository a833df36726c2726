using System.Windows;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The wizard's window: shows the page of the navigation service's current view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
