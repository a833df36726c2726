/*
 * Navigation contract that is configured with an installation mode and passive and downgrade
 * flags. It moves to routes, goes back, shows an error page or closes.
 */
using EmbeddedUI.Models;
using System.Threading.Tasks;

namespace EmbeddedUI.Services
{
    public interface INavigationService
    {
        string CurrentSource { get; }
        bool IsPassive { get; }

        Task NavigateTo(string route);

        Task NavigateBack();

        Task NavigateToErrorPage(string errorMessage);

        void Configure(InstallationMode installationMode, bool isPassive = false, bool isDowngrade = false);

        void Close();
    }
}
