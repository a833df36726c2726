using EmbeddedUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the product selection page; runs the page's LoadCommand when it loads.
    /// </summary>
    public partial class SelectProductPageView : UserControl
    {
        public SelectProductPageView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => ((SelectProductPageViewModel)DataContext).LoadCommand.Execute(null);
    }
}
