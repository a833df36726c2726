/*
 * Shows a yes/no question with the localized CancelDialog_Message and CancelDialog_Title texts and
 * runs either the confirmed or the declined callback for the answer.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Windows;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Asks in a WPF message box whether to cancel the setup (WPF only).
    /// </summary>
    public class CancelDialogBox : ICancelDialogBox
    {
        private readonly IStringLocalizer _stringLocalizer;

        public CancelDialogBox(IStringLocalizer stringLocalizer)
        {
            _stringLocalizer = stringLocalizer;
        }

        public void Show(bool isDefaultYes, Action confirmed, Action declined)
        {
            // isDefaultYes picks the preselected button; every answer but Yes runs declined.
            var answer = MessageBox.Show(_stringLocalizer["CancelDialog_Message"], _stringLocalizer["CancelDialog_Title"],
                MessageBoxButton.YesNo, MessageBoxImage.Question, isDefaultYes ? MessageBoxResult.Yes : MessageBoxResult.No);
            (answer == MessageBoxResult.Yes ? confirmed : declined)();
        }
    }
}
