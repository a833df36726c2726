/*
 * Supplies the feature-list XML that the Wizard writes to its temporary file, so page tests can
 * assert fixed totals, groupings and saved selections against known data.
 */
namespace EmbeddedUI.Tests
{
    /// <summary>
    /// A small feature list: Alpha installed 1.0 with 2.0 available, Beta installed and current,
    /// Gamma and Delta new; two protocols and two classifications. Sizes in bytes.
    /// </summary>
    public static class SampleFeatureList
    {
        /// <summary>
        /// Alpha's two items give the update path from 1.0 to 2.0. TotalDiskSpace's 500000000 is
        /// the only place that digit string occurs, which lets SummaryStaysWhenTheDriveIsTooSmall
        /// swap it by plain text replacement.
        /// </summary>
        public const string Xml = @"<FeatureList>
  <Feature Name=""Alpha"">
    <FeatureItem Version=""1.0"" State=""local"" PackedSize=""10000000"" DeployedSize=""20000000"">
      <Properties><Property Name=""Protocol"" Value=""HART"" /><Property Name=""Classification"" Value=""Pressure"" /></Properties>
    </FeatureItem>
    <FeatureItem Version=""2.0"" State=""absent"" PackedSize=""15000000"" DeployedSize=""30000000"" />
  </Feature>
  <Feature Name=""Beta"">
    <FeatureItem Version=""1.5"" State=""local"" PackedSize=""5000000"" DeployedSize=""5000000"">
      <Properties><Property Name=""Protocol"" Value=""HART"" /><Property Name=""Classification"" Value=""Flow"" /></Properties>
    </FeatureItem>
  </Feature>
  <Feature Name=""Gamma"">
    <FeatureItem Version=""1.0"" State=""absent"" PackedSize=""8000000"" DeployedSize=""12000000"">
      <Properties><Property Name=""Protocol"" Value=""PROFIBUS"" /><Property Name=""Classification"" Value=""Pressure"" /></Properties>
    </FeatureItem>
  </Feature>
  <Feature Name=""Delta"">
    <FeatureItem Version=""3.0"" State=""absent"" PackedSize=""1000000"" DeployedSize=""2000000"">
      <Properties><Property Name=""Protocol"" Value=""PROFIBUS"" /><Property Name=""Classification"" Value=""Flow"" /></Properties>
    </FeatureItem>
  </Feature>
  <Summary TotalDiskSpace=""500000000"">
    <Location Path=""C:\Common"" Size=""300000000"" />
    <Location Path=""C:\Data"" Size=""100000000"" />
  </Summary>
</FeatureList>";
    }
}
