/*
 * Defines status levels for prerequisite results and a check contract with asynchronous validation
 * and a localized title.
 */
using Microsoft.Extensions.Localization;
using System.Threading.Tasks;

namespace EmbeddedUI.Services.SystemValidation
{
    public enum CheckResultStatus
    {
        /// <summary>
        /// Listed first, so it is the enum's default value.
        /// </summary>
        Indeterminate,
        Ok,
        Warning,
        Error
    }

    public interface IPrerequisiteCheck
    {
        Task<PrerequisiteCheckResult> ValidateAsync();

        LocalizedString Title { get; }
    }
}
