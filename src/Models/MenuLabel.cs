namespace EmbeddedUI.Models
{
    /// <summary>
    /// One entry of the feature tree's context menu.
    /// </summary>
    public class MenuLabel
    {
        public string Text { get; set; } = string.Empty;
    }
}
