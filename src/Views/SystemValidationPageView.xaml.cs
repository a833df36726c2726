using EmbeddedUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the system validation page; runs the page's LoadCommand when it loads.
    /// </summary>
    public partial class SystemValidationPageView : UserControl
    {
        public SystemValidationPageView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ((SystemValidationPageViewModel)DataContext).LoadCommand.Execute(null);
    }
}
