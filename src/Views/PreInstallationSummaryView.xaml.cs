using EmbeddedUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the summary page; runs the page's LoadCommand when it loads.
    /// </summary>
    public partial class PreInstallationSummaryView : UserControl
    {
        public PreInstallationSummaryView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ((PreInstallationSummaryViewModel)DataContext).LoadCommand.Execute(null);
    }
}
