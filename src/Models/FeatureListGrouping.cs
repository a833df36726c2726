namespace EmbeddedUI.Models
{
    /// <summary>
    /// The key that groups the feature tree. The product selection page binds the int value.
    /// </summary>
    public enum FeatureListGrouping
    {
        Measuring = 0,
        Protocol = 1,
        State = 2
    }
}
