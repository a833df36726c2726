using Microsoft.Extensions.Localization;

namespace EmbeddedUI.Services.SystemValidation
{
    /// <summary>
    /// The status of a prerequisite check with an optional detail for the user.
    /// </summary>
    public record PrerequisiteCheckResult(CheckResultStatus Status, LocalizedString? Detail = null);
}
