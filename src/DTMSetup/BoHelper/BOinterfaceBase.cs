using DTMSetup.BoHelper.XML.Features;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace DTMSetup.BoHelper.BOinterface
{
    /// <summary>
    /// Holds the BO feature list: loads it from XML, writes it back out, and finds the installed
    /// and the available package item of a feature.
    /// </summary>
    public class BOinterfaceBase
    {
        public enum LogFormat
        {
            eNone
        }

        public enum LogLevel
        {
            eInfo
        }

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FeatureList));

        /// <summary>
        /// The loaded feature list, or null before CreateFeatureObjects.
        /// </summary>
        protected FeatureList? boFeatures;

        public BOinterfaceBase(LogFormat logFormat, LogLevel logLevel)
        {
        }

        /// <summary>
        /// Loads the feature list from its XML text.
        /// </summary>
        public void CreateFeatureObjects(string xml)
        {
            using var reader = new StringReader(xml);
            boFeatures = (FeatureList?)Serializer.Deserialize(reader);
        }

        /// <summary>
        /// Writes the feature list with its new states as XML text.
        /// </summary>
        public string CreateFeatureXML()
        {
            using var writer = new StringWriter();
            using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                Serializer.Serialize(xmlWriter, boFeatures, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            }
            return writer.ToString();
        }

        /// <summary>
        /// Gets the item whose package is on the machine, or null when none is.
        /// </summary>
        public static PackagePropertiesType? GetInstalledFeatureItem(FeatureListFeature feature)
        {
            return feature.FeatureItem.FirstOrDefault(item => item.State == PackageStateType.local);
        }

        /// <summary>
        /// Gets the item of the newest version, which is the installed item when nothing newer
        /// exists.
        /// </summary>
        public static PackagePropertiesType GetAvailableFeatureItem(FeatureListFeature feature)
        {
            return feature.FeatureItem.MaxBy(item => Version.Parse(item.Version))!;
        }

        /// <summary>
        /// Gets the installed version, or 0.0 when nothing is installed.
        /// </summary>
        public Version GetInstalledVersion(FeatureListFeature feature)
        {
            var item = GetInstalledFeatureItem(feature);
            return item == null ? new Version() : Version.Parse(item.Version);
        }

        /// <summary>
        /// Gets the newest version, or 0.0 when the feature has no item.
        /// </summary>
        public Version GetAvailableVersion(FeatureListFeature feature)
        {
            var item = feature.FeatureItem.Length == 0 ? null : GetAvailableFeatureItem(feature);
            return item == null ? new Version() : Version.Parse(item.Version);
        }
    }
}
