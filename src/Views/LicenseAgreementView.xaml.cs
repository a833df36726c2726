using System.Windows.Controls;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// The view of the license page.
    /// </summary>
    public partial class LicenseAgreementView : UserControl
    {
        public LicenseAgreementView()
        {
            InitializeComponent();
        }
    }
}
