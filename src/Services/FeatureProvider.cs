/*
 * Loads the feature-list file into a BOinterface and builds FeatureModel trees from it for the
 * wizard's pages. AcquireDriversAsync parses the file and clears the last tree, so the next
 * GroupBy reads with the initial flag. GroupBy keeps the tree it returns and writes it into the BO
 * on the next call, so actions chosen under one grouping carry over to the next. SaveFeatureList
 * writes a tree into the BO, then overwrites the feature-list file with the BO's XML.
 */
using DTMSetup.Ui.Data;
using EmbeddedUI.Models;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.IO;
using System.Threading.Tasks;

namespace EmbeddedUI.Services
{
    /// <summary>
    /// Serves the feature trees of the feature-list file through the BO interface, and writes the
    /// user's selection back to that file for the setup engine.
    /// </summary>
    public class FeatureProvider : IFeatureProvider
    {
        private readonly IStringLocalizer _stringLocalizer;
        private readonly ILogger<FeatureProvider> _logger;
        private readonly BOinterface _boInterface;
        /// <summary>
        /// The tree from the last GroupBy, or null after loading, when the next GroupBy is the
        /// first on the new data.
        /// </summary>
        private FeatureModel? _lastModel;

        public FeatureProvider(string burnFeatureList, IStringLocalizer stringLocalizer, ILogger<FeatureProvider> logger, ILogger<BOinterface> boLogger)
        {
            BurnFeatureList = burnFeatureList;
            _stringLocalizer = stringLocalizer;
            _logger = logger;
            _boInterface = new BOinterface(boLogger);
        }

        public string BurnFeatureList { get; }

        public bool IsAcquired { get; private set; }

        /// <summary>
        /// Loads the feature-list file; the next GroupBy starts from its initial actions.
        /// </summary>
        public async Task AcquireDriversAsync()
        {
            _logger.LogDebug("Loading feature list '{0}'...", BurnFeatureList);
            // The whole file is read as text and handed to the BO; if reading throws, IsAcquired
            // and the last tree stay as they were.
            _boInterface.CreateFeatureObjects(await File.ReadAllTextAsync(BurnFeatureList));
            _lastModel = null;
            IsAcquired = true;
        }

        public Task ReleaseDriversAsync()
        {
            _logger.LogDebug("Releasing drivers.");
            // Only the flag is cleared; the loaded feature objects and the last tree remain.
            IsAcquired = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the last returned tree back into the BO first, so the user's changes survive
        /// the regrouping.
        /// </summary>
        public FeatureModel GroupBy(FeatureListGrouping key)
        {
            // initial is true only for the first GroupBy after loading, and it is passed on to the
            // BO reads below.
            bool initial = _lastModel == null;
            if (!initial)
            {
                _boInterface.SetProductsInBO(_lastModel!.FeatureList, false);
            }

            FeatureCollection featureList;
            if (key == FeatureListGrouping.State)
            {
                featureList = new FeatureCollection();
                // For State the tree is built here from two groups: installed products, read with
                // the initial flag, and new ones, always read with false.
                AddStateGroup(featureList, "ProductSelectionPage_State_Installed", _boInterface.GetProductsFromBO("installed", initial));
                AddStateGroup(featureList, "ProductSelectionPage_State_New", _boInterface.GetProductsFromBO("new", false));
            }
            else
            {
                // The enum name is the grouping text handed to the BO; for example, Protocol is
                // passed as "Protocol".
                featureList = _boInterface.GetProductsFromBO(key.ToString(), string.Empty, initial);
            }

            _lastModel = new FeatureModel(featureList);
            return _lastModel;
        }

        public Task<FeatureModel> GetFeatureOverviewAsync(bool isBaseComponentsIncluded = true)
        {
            // The base-component size is added to the leaves' sizes only when requested; with
            // false, the required size covers the leaves alone.
            var baseComponentSize = isBaseComponentsIncluded ? _boInterface.GetBaseComponentSizeFromBO() : 0;
            // This overview is built fresh and does not replace _lastModel, so the next GroupBy
            // still writes back the tree that GroupBy returned.
            return Task.FromResult(new FeatureModel(_boInterface.GetProductsFromBO(), baseComponentSize));
        }

        public bool IsAllFeaturesUninstalled() => _boInterface.IsAllFeaturesUninstalled();

        public void SaveFeatureList(FeatureModel feature, TextWriter? writer = null)
        {
            // The BO takes this tree's actions before it is serialized, so the file gets these
            // choices; the file is overwritten, and the optional writer gets the same XML.
            _boInterface.SetProductsInBO(feature.FeatureList, false);
            var xml = _boInterface.CreateFeatureXML();
            File.WriteAllText(BurnFeatureList, xml);
            writer?.Write(xml);
        }

        private void AddStateGroup(FeatureCollection featureList, string nameKey, FeatureCollection features)
        {
            // A group starts at eSkip with no BO entry; once children are added, its shown action
            // comes from them.
            var group = new Feature(_stringLocalizer[nameKey], InstallType.eSkip);
            foreach (var feature in features)
            {
                group.Children.AddAscending(feature);
            }
            // Calling Initialize after the children are added makes their current actions the
            // baseline, so a freshly built group is not shown as modified.
            group.Initialize();
            // AddAscending sorts the group by its localized name, so the order of the two groups
            // depends on the current language.
            featureList.AddAscending(group);
        }
    }
}
