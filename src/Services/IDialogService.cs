using Microsoft.Extensions.Localization;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Shows message boxes to the user.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Returns true when the user answers yes.
        /// </summary>
        bool YesNoMessageBox(LocalizedString title, LocalizedString message);

        void OkMessageBox(LocalizedString title, LocalizedString message);
    }
}
