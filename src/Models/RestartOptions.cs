namespace EmbeddedUI.Models
{
    /// <summary>
    /// Whether a restart follows the setup: none, one the user is asked for, or a forced one.
    /// </summary>
    public enum RestartOptions
    {
        NoRestart,
        PromptRestart,
        AlwaysRestart
    }
}
