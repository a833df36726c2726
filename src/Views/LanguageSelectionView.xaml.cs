using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the language selection page.
    /// </summary>
    public partial class LanguageSelectionView : UserControl
    {
        public LanguageSelectionView()
        {
            InitializeComponent();
        }
    }
}
