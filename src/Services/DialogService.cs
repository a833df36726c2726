/*
 * Maps the two message boxes of IDialogService onto WPF's MessageBox, passing each LocalizedString
 * through its implicit conversion to text.
 */
using Microsoft.Extensions.Localization;
using System.Windows;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Shows the message boxes as WPF message boxes (WPF only).
    /// </summary>
    public class DialogService : IDialogService
    {
        public bool YesNoMessageBox(LocalizedString title, LocalizedString message)
        {
            // Only the Yes button returns true.
            return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public void OkMessageBox(LocalizedString title, LocalizedString message)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
