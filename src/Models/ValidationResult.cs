namespace EmbeddedUI.Models
{
    /// <summary>
    /// The outcome of a validation, with the reason when it failed.
    /// </summary>
    public record ValidationResult(bool IsValid, string? FailureMessage = null);
}
