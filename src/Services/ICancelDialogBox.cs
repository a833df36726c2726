using System;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Asks the user whether to cancel the setup, and runs the action for the answer.
    /// </summary>
    public interface ICancelDialogBox
    {
        void Show(bool isDefaultYes, Action confirmed, Action declined);
    }
}
