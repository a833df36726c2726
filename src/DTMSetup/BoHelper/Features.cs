using System.Xml.Serialization;

namespace DTMSetup.BoHelper.XML.Features
{
    /// <summary>
    /// The feature list that the setup engine and the UI hand back and forth: every feature with
    /// one item per package version, and the summary of the disk space in bytes.
    /// </summary>
    [XmlRoot("FeatureList")]
    public class FeatureList
    {
        [XmlElement("Feature")]
        public FeatureListFeature[] Feature { get; set; } = System.Array.Empty<FeatureListFeature>();

        public FeatureListSummary Summary { get; set; } = new FeatureListSummary();
    }

    public class FeatureListSummary
    {
        [XmlAttribute]
        public long TotalDiskSpace { get; set; }

        [XmlElement("Location")]
        public RequiredDiskSpaceTypeLocation[]? DeployedDiskSpace { get; set; }
    }

    /// <summary>
    /// A disk location with the size in bytes that the setup deploys there.
    /// </summary>
    public class RequiredDiskSpaceTypeLocation
    {
        [XmlAttribute]
        public string Path { get; set; } = string.Empty;

        [XmlAttribute]
        public long Size { get; set; }
    }

    public class FeatureListFeature
    {
        [XmlAttribute]
        public string Name { get; set; } = string.Empty;

        [XmlElement("FeatureItem")]
        public PackagePropertiesType[] FeatureItem { get; set; } = System.Array.Empty<PackagePropertiesType>();
    }

    /// <summary>
    /// One package version of a feature. NewState is written only when NewStateSpecified is set.
    /// </summary>
    public class PackagePropertiesType
    {
        [XmlAttribute]
        public string Version { get; set; } = string.Empty;

        [XmlAttribute]
        public PackageStateType State { get; set; }

        [XmlAttribute]
        public PackageStateType NewState { get; set; }

        [XmlIgnore]
        public bool NewStateSpecified { get; set; }

        [XmlAttribute]
        public long PackedSize { get; set; }

        [XmlAttribute]
        public long DeployedSize { get; set; }

        [XmlArrayItem("Property")]
        public PropertyType[]? Properties { get; set; }
    }

    public class PropertyType
    {
        [XmlAttribute]
        public string Name { get; set; } = string.Empty;

        [XmlAttribute]
        public string Value { get; set; } = string.Empty;
    }

    public enum PackageStateType
    {
        absent,
        cached,
        local
    }
}
