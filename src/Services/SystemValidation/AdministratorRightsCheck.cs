/*
 * Reports Ok when Environment.IsPrivilegedProcess is true, and otherwise an Error carrying a
 * localized explanation. The result is computed synchronously and returned as an already completed
 * task.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Threading.Tasks;

namespace EmbeddedUI.Services.SystemValidation
{
    /// <summary>
    /// Fails when the setup runs without administrator rights, which installing drivers needs.
    /// </summary>
    public class AdministratorRightsCheck : IPrerequisiteCheck
    {
        private readonly IStringLocalizer _stringLocalizer;

        public AdministratorRightsCheck(IStringLocalizer stringLocalizer)
        {
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// The title is looked up again on each read, so with StringLocalizer it follows the
        /// culture current at that moment.
        /// </summary>
        public LocalizedString Title => _stringLocalizer["SystemValidation_AdminRights"];

        public Task<PrerequisiteCheckResult> ValidateAsync()
        {
            return Task.FromResult(Environment.IsPrivilegedProcess
                ? new PrerequisiteCheckResult(CheckResultStatus.Ok)
                : new PrerequisiteCheckResult(CheckResultStatus.Error, _stringLocalizer["SystemValidation_AdminRights_Missing"]));
        }
    }
}
