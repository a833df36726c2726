using EmbeddedUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the progress page; runs the page's LoadCommand when it loads.
    /// </summary>
    public partial class ProgressView : UserControl
    {
        public ProgressView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ((ProgressViewModel)DataContext).LoadCommand.Execute(null);
    }
}
