/*
 * Exercises BOinterface against the shared sample feature list. It covers grouping by protocol or
 * by measuring principle, writing user changes back and reading the overview, filtering by state
 * or name prefix, the all-uninstalled check and the deployed sizes in the summary. Describe
 * flattens a tree into one line so a whole tree compares in one assertion. Find searches the tree
 * depth first.
 */
using DTMSetup.Ui.Data;
using EmbeddedUI.Models;
using System.Linq;

namespace EmbeddedUI.Tests
{
    public class BOinterfaceTests
    {
        private static BOinterface Load(string xml = SampleFeatureList.Xml)
        {
            var bo = new BOinterface();
            bo.CreateFeatureObjects(xml);
            return bo;
        }

        private static string Describe(FeatureCollection features)
        {
            // Groups print as Name[children] and leaves as Name:Action. For example, a HART group
            // holding Beta with action skip gives HART[Beta:eSkip].
            return string.Join(" ", features.Select(f => f.IsGroup ? $"{f.ProductName}[{Describe(f.Children)}]" : $"{f.ProductName}:{f.InstallAction}"));
        }

        internal static Feature Find(FeatureCollection features, string name)
        {
            // Searches depth first in list order. The first match wins, and null is returned when
            // no feature has the name.
            return features.Select(f => f.ProductName == name ? f : Find(f.Children, name)).FirstOrDefault(f => f != null);
        }

        [Fact]
        public void GroupsByProtocolOrMeasuringInNameOrderWithInitialActions()
        {
            var bo = Load();

            // The expected strings fix the grouping order and the name order of groups and leaves,
            // as well as each leaf's initial action.
            Assert.Equal("HART[Flow[Beta:eSkip] Pressure[Alpha:eUpdate]] PROFIBUS[Flow[Delta:eInstall] Pressure[Gamma:eInstall]]",
                Describe(bo.GetProductsFromBO("Protocol", "", true)));
            Assert.Equal("Flow[HART[Beta:eSkip] PROFIBUS[Delta:eInstall]] Pressure[HART[Alpha:eUpdate] PROFIBUS[Gamma:eInstall]]",
                Describe(bo.GetProductsFromBO("Measuring", "", false)));
        }

        [Fact]
        public void OverviewListsUserChangesWithSignedSizesAndSurvivesTheXml()
        {
            var bo = Load();
            var tree = bo.GetProductsFromBO("Protocol", "", true);
            Find(tree, "Beta").InstallAction = InstallType.eUninstall;
            Find(tree, "Delta").InstallAction = InstallType.eSkip;
            // Changing a leaf's action marks its parent group as modified.
            Assert.True(Find(tree, "Flow").IsInstallActionModified);

            bo.SetProductsInBO(tree);
            var overview = bo.GetProductsFromBO();

            // Delta, set to skip, is missing from the overview, while the other three leaves
            // appear in name order. The uninstalled Beta carries a negative size.
            Assert.Equal("Alpha:eUpdate Beta:eUninstall Gamma:eInstall", Describe(overview));
            Assert.Equal(new[] { 15.0, -10.0, 20.0 }, overview.Select(f => f.Size));
            Assert.Equal(475.0, bo.GetBaseComponentSizeFromBO());

            // Round trip: the XML written after the changes reloads with the same actions.
            var reloaded = Load(bo.CreateFeatureXML());
            Assert.Equal("HART[Flow[Beta:eUninstall] Pressure[Alpha:eUpdate]] PROFIBUS[Flow[Delta:eSkip] Pressure[Gamma:eInstall]]",
                Describe(reloaded.GetProductsFromBO("Protocol", "", false)));
        }

        [Fact]
        public void StateFilterAndSearchPrefixPickTheirFeatures()
        {
            var bo = Load();
            string firstFound = "none";

            // Matching of the state filter ignores case, since both "installed" and "NEW" select
            // features. An unknown state gives an empty list.
            Assert.Equal("Alpha:eUpdate", Describe(bo.GetProductsFromBO("installed", true)));
            Assert.Equal("Delta:eInstall Gamma:eInstall", Describe(bo.GetProductsFromBO("NEW", false)));
            Assert.Empty(bo.GetProductsFromBO("other", false));
            // The prefix "ga" finds Gamma, and the first match is reported through the ref
            // argument. A text longer than the name matches nothing, and an empty prefix returns
            // all four leaves.
            Assert.Equal("Gamma:eInstall", Describe(bo.GetProductsFromBO("ga", ref firstFound, false)));
            Assert.Equal("Gamma", firstFound);
            Assert.Empty(bo.GetProductsFromBO("Gammas", ref firstFound, false));
            Assert.Equal(4, bo.GetProductsFromBO("", ref firstFound, false).Count);
        }

        [Fact]
        public void AllFeaturesUninstalledOnlyWhenNothingStaysOrComes()
        {
            var bo = Load();
            var tree = bo.GetProductsFromBO("Measuring", "", true);
            Assert.False(bo.IsAllFeaturesUninstalled());

            foreach (var group in tree)
            {
                // The action is set only on the top-level groups, and the group pushes it down to
                // every leaf before the tree is written back.
                group.InstallAction = InstallType.eUninstall;
            }
            bo.SetProductsInBO(tree, false);

            Assert.True(bo.IsAllFeaturesUninstalled());
            // A BOinterface that has loaded no features also counts as all uninstalled.
            Assert.True(new BOinterface().IsAllFeaturesUninstalled());
        }

        [Fact]
        public void DeployedSizesComeFromTheSummary()
        {
            var bo = Load();

            Assert.Equal(new[] { ("C:\\Common", 300000000L), ("C:\\Data", 100000000L) },
                bo.GetDeployedSizesFromBO().Select(l => (l.Path, l.Size)));
            Assert.Equal(100000000L, bo.GetDeployedContainerSizeFromBO());
            // A summary without deployed entries gives null, not an empty list.
            Assert.Null(Load("<FeatureList><Summary TotalDiskSpace=\"7\" /></FeatureList>").GetDeployedSizesFromBO());
        }
    }
}
