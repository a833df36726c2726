using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EmbeddedUI.Models
{
    /// <summary>
    /// The feature tree of a page with its menu entries and column headers, and the totals of
    /// the actions of its leaves.
    /// </summary>
    public class FeatureModel
    {
        private readonly double _additionalSize;

        public FeatureModel()
            : this(new FeatureCollection())
        {
        }

        /// <summary>
        /// The additional size in megabytes is added to the leaves' sizes, as for base components.
        /// </summary>
        public FeatureModel(FeatureCollection featureList, double additionalSize = 0)
        {
            FeatureList = featureList;
            _additionalSize = additionalSize;
        }

        public FeatureCollection FeatureList { get; }

        public ObservableCollection<MenuLabel> ContextMenuEntries { get; } = new ObservableCollection<MenuLabel>();

        public LocalizedString ColumnHeader1 { get; set; }

        public LocalizedString ColumnHeader2 { get; set; }

        public LocalizedString ColumnHeader3 { get; set; }

        /// <summary>Counts the leaves to install, migrate included.</summary>
        public int GetInstallTotal() => Leaves(FeatureList).Count(f => f.InstallAction == InstallType.eInstall || f.InstallAction == InstallType.eMigrate);

        public int GetUpdateTotal() => Leaves(FeatureList).Count(f => f.InstallAction == InstallType.eUpdate);

        public int GetRemoveTotal() => Leaves(FeatureList).Count(f => f.InstallAction == InstallType.eUninstall);

        /// <summary>Gets the required size in megabytes; negative when space is freed.</summary>
        public double GetRequiredSize() => Leaves(FeatureList).Sum(f => f.Size) + _additionalSize;

        private static IEnumerable<Feature> Leaves(IEnumerable<Feature> features)
        {
            return features.SelectMany(feature => feature.IsGroup ? Leaves(feature.Children) : new[] { feature });
        }
    }
}
