using DTMSetup.BoHelper.BOinterface;
using DTMSetup.BoHelper.XML.Features;
using EmbeddedUI.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DTMSetup.Ui.Data
{
    /// <summary>
    /// Thin adapter over the base BO interface that turns the BO feature list into
    /// FeatureCollection trees for the setup pages and writes the user's choices back into the BO
    /// package states.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BOinterface : BOinterfaceBase
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Starts with a no-op logger so every method can log without null checks; the base is
        /// created with logging off and info level.
        /// </summary>
        public BOinterface()
            : base(LogFormat.eNone, LogLevel.eInfo)
        {
            _logger = NullLogger.Instance;
        }

        /// <summary>
        /// Chains to the parameterless constructor for the base setup, then replaces the no-op
        /// logger.
        /// </summary>
        public BOinterface(ILogger logger) : this()
        {
            _logger = logger;
        }

        /// <summary>
        /// Manages the feature's version and states as defined in the BO xml file
        /// </summary>
        /// <param name="mainGroup">
        /// To be added to FeatureList: Should the feature be listed under "Measuring Devices" or "Communication Protocols"
        /// </param>
        /// <param name="subGroup">To be added to FeatureList: name of subtree</param>
        /// <param name="initial">true if call for the first time</param>
        /// <returns>Set of features</returns>
        public FeatureCollection GetProductsFromBO(string mainGroup, string subGroup, bool initial)
        {
            // Builds the device or protocol tree in one pass. With initial true the computed
            // default action is also written into the BO, so later calls with initial false read
            // it back through GetUserInstallType.
            _logger.LogDebug("GetProductsFromBO({0}, {1}, initial = {2})", mainGroup, subGroup, initial);
            var featureList = new FeatureCollection();

            if (boFeatures == null)
            {
                return featureList;
            }

            // The index is the feature's position in boFeatures.Feature and is stored as
            // BoListIndex, which SetProductsInBO uses to find the BO entry again. It must be
            // counted for every feature, including ones that are not shown.
            int index = -1;
            foreach (FeatureListFeature boFeature in boFeatures.Feature)
            {
                index++;
                var installedVersion = GetInstalledVersion(boFeature);
                var availableVersion = GetAvailableVersion(boFeature);

                var featureName = GetFeatureName(boFeature);
                var subTreeName = string.Empty;
                var treeName = string.Empty;
                // The mainGroup strings must match exactly. For "Measuring" the protocol is the
                // top node and the classification is under it; "Protocol" reverses this. Any other
                // value leaves both names empty, so every feature goes into one group with an
                // empty name.
                if (mainGroup == "Measuring")
                {
                    subTreeName = GetFeatureType(boFeature);
                    treeName = GetFeatureProtocol(boFeature);
                }
                else if (mainGroup == "Protocol")
                {
                    subTreeName = GetFeatureProtocol(boFeature);
                    treeName = GetFeatureType(boFeature);
                }

                InstallType installType;
                if (initial)
                {
                    installType = GetInitialInstallType(installedVersion, availableVersion);
                    SetInstallTypeInBO(boFeature, installType);
                }
                else
                {
                    installType = GetUserInstallType(boFeature);
                    _logger.LogDebug("Install type for feature {0} is {1}.", boFeature.Name, installType);
                }

                // The group nodes take the install type of the first feature that creates them;
                // later features do not change it.
                var subTree = GetFeatureGroup(featureList, installType, subTreeName, treeName);

                var feature = new Feature(featureName, installedVersion.ToStringOrEmpty(), availableVersion.ToStringOrEmpty(), false, index, installType);

                _logger.LogDebug("Adding feature {0}, Installed v{1}, Available v{2}, IsGroup: {3}, Action: {4} (is changed {5})...",
                    feature.ProductName,
                    feature.InstalledVersion,
                    feature.AvailableVersion,
                    feature.IsGroup,
                    feature.InstallAction,
                    feature.IsInstallActionModified);
                subTree.AddAscending(feature);
            }
            // Features are initialised only after the whole tree is built, because grouping has to
            // be finished first.
            InitialiseFeatureCollection(featureList);
            return featureList;
        }

        /// <summary>
        /// Called after a setup upgrade to restore the previous measuring device selection.
        /// </summary>
        /// <param name="xmlFeatureList">The device selection in xml format.</param>
        /// <returns>The device selection in <see cref="FeatureCollection"/> format.</returns>
        public FeatureCollection GetProductsFromBO(string xmlFeatureList)
        {
            _logger.LogDebug("GetProductsFromBO(string)");
            // Loads the saved selection XML into the BO first, so the overview below reads the
            // restored choices rather than the current ones.
            CreateFeatureObjects(xmlFeatureList);
            return GetProductsFromBO();
        }

        /// <summary>
        /// To be used with function SetProductsInBO() as a counterpart.
        /// Get a list of features in a Wix custom table format that the user have selected
        /// BO data already added by previous call to SetProductsInBO()
        /// </summary>
        /// <returns></returns>
        public FeatureCollection GetProductsFromBO()
        {
            _logger.LogDebug("GetProductsFromBO()");

            FeatureCollection featureList = new FeatureCollection();

            if (boFeatures == null)
            {
                return featureList;
            }

            int index = -1;
            foreach (FeatureListFeature boFeature in boFeatures.Feature)
            {
                ++index;

                var installedVersion = GetInstalledVersion(boFeature);
                var availableVersion = GetAvailableVersion(boFeature);

                var featureName = GetFeatureName(boFeature);
                var installType = GetUserInstallType(boFeature);
                // The size is in MB and signed: negative for uninstall, and the difference between
                // versions for update.
                var featureSize = GetFeatureSize(boFeature, installType);

                _logger.LogDebug("BO Feature: {0}, Type: {1}, Size: {2}bytes",
                    boFeature.Name,
                    installType,
                    featureSize);

                // Only features with a real action (install, update, migrate, uninstall) appear in
                // this flat overview list; skipped features are left out but still advance the
                // index.
                if (IsIncludedInOverview(installType))
                {
                    _logger.LogDebug("Is included in overview");

                    Feature feature = new Feature(featureName, installedVersion.ToStringOrEmpty(), availableVersion.ToStringOrEmpty(), false, index, installType, featureSize);
                    featureList.AddAscending(feature);
                }
            }
            InitialiseFeatureCollection(featureList);
            return featureList;
        }

        /// <summary>
        /// Get the Features list for the State Tree.
        /// </summary>
        /// <param name="state">String indicating type of data to be added.</param>
        /// <param name="initial">Whether or not this is the first time the method is called</param>
        /// <returns>A collection of features.</returns>
        public FeatureCollection GetProductsFromBO(string state, bool initial)
        {
            FeatureCollection featureList = new FeatureCollection();

            if (boFeatures == null)
            {
                return featureList;
            }

            int index = -1;
            foreach (FeatureListFeature boFeature in boFeatures.Feature)
            {
                ++index;

                var installedVersion = GetInstalledVersion(boFeature);
                var availableVersion = GetAvailableVersion(boFeature);

                var featureName = GetFeatureName(boFeature);

                InstallType installType;
                if (initial)
                {
                    installType = GetInitialInstallType(installedVersion, availableVersion);
                    SetInstallTypeInBO(boFeature, installType);
                }
                else
                {
                    installType = GetUserInstallType(boFeature);
                }

                // The install type is worked out and stored in the BO for every feature, even
                // those the state filter hides, so the BO stays complete on the first call.
                if (IsIncludedInSelectionTree(installedVersion, availableVersion, state))
                {
                    Feature feature = new Feature(featureName, installedVersion.ToStringOrEmpty(), availableVersion.ToStringOrEmpty(), false, index, installType);
                    featureList.AddAscending(feature);
                }
            }
            return featureList;
        }

        /// <summary>
        /// Build the features list <see cref="FeatureCollection"/> after the user has searched for a device. 
        /// </summary>
        /// <param name="searchName">Name of device to be searched (instead of Group, Part, or Serial).</param>
        /// <param name="firstFound">This should indicate the first found device.</param>
        /// <param name="initial">True only at first run, False after.</param>
        /// <returns>Collection of features as <see cref="FeatureCollection"/> type.</returns>
        /// <remarks>This function is very similar to the GetProductsFromBO() and GetProductsFromBO(state, initial).
        /// The main role of this function is to return the first valid entry.
        /// This in turn will be used to preselect the tree node after searching.</remarks>
        public FeatureCollection GetProductsFromBO(string searchName, ref string firstFound, bool initial)
        {
            FeatureCollection featureList = new FeatureCollection();

            if (boFeatures == null)
            {
                return featureList;
            }

            int index = -1;
            // firstFound is set only once, to the first match in BO order rather than sorted
            // order. It stays unchanged when nothing matches.
            bool firstSet = false;
            foreach (FeatureListFeature boFeature in boFeatures.Feature)
            {
                ++index;
                var installedVersion = GetInstalledVersion(boFeature);
                var availableVersion = GetAvailableVersion(boFeature);
                var productName = GetFeatureName(boFeature);

                InstallType installType;
                if (initial)
                {
                    installType = GetInitialInstallType(installedVersion, availableVersion);
                    SetInstallTypeInBO(boFeature, installType);
                }
                else
                {
                    installType = GetUserInstallType(boFeature);
                }

                // Matching is a case-insensitive prefix match on the name. An empty search string
                // matches every feature.
                if (IsIncludedInSelectionTree(productName, searchName))
                {
                    if (!firstSet)
                    {
                        firstFound = productName;
                        firstSet = true;
                    }
                    Feature feature = new Feature(productName, installedVersion.ToStringOrEmpty(), availableVersion.ToStringOrEmpty(), false, index, installType);
                    featureList.AddAscending(feature);
                }
            }
            return featureList;
        }

        /// <summary>
        /// On return from GUI, call back here so the BO can be updated with the user inputs.
        /// </summary>
        /// <param name="FeatureList">A collection that contains info about whether an item
        /// has been checked / unchecked.</param>
        /// <param name="createsXml">True to save the feature selection to an xml-file.</param>
        public void SetProductsInBO(FeatureCollection FeatureList, bool createsXml = true)
        {
            if (boFeatures == null)
            {
                return;
            }

            // Walks the tree recursively. Only the top-level call writes the XML, so nested groups
            // pass false. Group nodes carry no BO index, and entries with a negative index have no
            // BO feature behind them.
            foreach (Feature feature in FeatureList)
            {
                _logger.LogDebug("Feature name: {0}, IsInstallActionModified: {1}, IsGroup: {2}, InstallAction: {3}.",
                    feature.ProductName,
                    feature.IsInstallActionModified,
                    feature.IsGroup,
                    feature.InstallAction);

                if (feature.IsGroup)
                {
                    SetProductsInBO(feature.Children, false);
                }
                else if (feature.BoListIndex >= 0)
                {
                    // Assumes the index still points at the same entry as when the tree was built,
                    // so the BO list must not be reordered between reading and writing.
                    FeatureListFeature boFeature = boFeatures.Feature[feature.BoListIndex];
                    SetInstallTypeInBO(boFeature, feature.InstallAction);
                }
            }

            if (createsXml)
            {
                CreateFeatureXML();
            }
        }

        /// <summary>
        /// Called when the user selects a new measuring device to compute the total installation size.
        /// </summary>
        /// <returns></returns>
        public double GetBaseComponentSizeFromBO()
        {
            _logger.LogDebug("Computing base component size...");
            double baseComponentSize = 0;
            if (boFeatures != null)
            {
                // TotalDiskSpace is in bytes and is converted to decimal MB (1,000,000 bytes). The
                // signed feature sizes are then subtracted. For example, 500 MB total, one install
                // of 20 MB and one uninstall of −5 MB gives 500 − 20 + 5 = 485 MB.
                baseComponentSize = boFeatures.Summary.TotalDiskSpace / 1000000.0;
                _logger.LogDebug("Size of installed software is {0}.", baseComponentSize);

                foreach (FeatureListFeature boFeature in boFeatures.Feature)
                {
                    var installType = GetUserInstallType(boFeature);
                    var featureSize = GetFeatureSize(boFeature, installType);
                    _logger.LogDebug("Feature {0} has size {1}MB and will be {2}.", boFeature.Name, featureSize, installType);

                    if (IsIncludedInOverview(installType))
                    {
                        baseComponentSize -= featureSize;
                        _logger.LogDebug("Base component size is reduced to {0}MB", baseComponentSize);
                    }
                }
            }

            _logger.LogDebug("Base component size is finally {0}MB", baseComponentSize);
            return baseComponentSize;
        }

        /// <summary>
        /// Get "deployed" disk size from BO by accumulating sizes found under
        /// &lt;Summary&gt;&lt;DeployedDiskSpace&gt;&lt;Location&gt; fields. Paths and sizes are set in 
        /// Setup.xml file (Transforms). Total is in &lt;Summary&gt;&lt;TotalDiskSpace&gt;&lt;Size&gt; field.
        /// </summary>
        /// <returns>The "deployed" disk sizes.</returns>
        public RequiredDiskSpaceTypeLocation[]? GetDeployedSizesFromBO()
        {
            RequiredDiskSpaceTypeLocation[]? deployedSizes = null;
            int index = 0;

            if (boFeatures != null && boFeatures.Summary.DeployedDiskSpace != null)
            {
                // Returns null when there is no BO data or no deployed locations, and a possibly
                // empty array otherwise, so callers must handle both cases.
                deployedSizes = new RequiredDiskSpaceTypeLocation[boFeatures.Summary.DeployedDiskSpace.Count()];
                foreach (var location in boFeatures.Summary.DeployedDiskSpace)
                {
                    deployedSizes[index++] = new RequiredDiskSpaceTypeLocation() { Path = location.Path, Size = location.Size };
                }
            }
            return deployedSizes;
        }

        /// <summary>
        /// Gets the size of the container setup data that will end up in the base install location.
        /// </summary>
        /// <returns>The disk size of the container setup data.</returns>
        public long GetDeployedContainerSizeFromBO()
        {
            long size = 0;
            if (boFeatures != null)
            {
                long locationTotal = 0;

                if (boFeatures.Summary.DeployedDiskSpace != null)
                {
                    foreach (var location in boFeatures.Summary.DeployedDiskSpace)
                    {
                        locationTotal += location.Size;
                    }
                }
                // The container part is the total minus all deployed locations, in bytes. For
                // example, a total of 1000 with locations of 300 and 200 gives 500. A missing
                // location list counts as 0.
                size = boFeatures.Summary.TotalDiskSpace - locationTotal;
            }
            return size;
        }

        /// <summary>
        /// Determines whether all featurdes are about to be uninstalled.
        /// </summary>
        /// <returns>true if all features are to be uninstalled.</returns>
        public bool IsAllFeaturesUninstalled()
        {
            // Also true when no BO is loaded. Otherwise it is true only when no feature meets
            // IsFeatureInstalled.
            return boFeatures == null || !Array.Exists(boFeatures.Feature, IsFeatureInstalled);
        }

        /// <summary>
        /// Initializes every feature of the given collection.
        /// </summary>
        /// <param name="featureList">List received from BO after initialisation</param>
        private static void InitialiseFeatureCollection(FeatureCollection featureList)
        {
            if (featureList.Count > 0)
            {
                foreach (Feature product in featureList)
                {
                    product.Initialize();
                }
            }
        }

        /// <summary>
        /// Gets the feature group from under the given main group.
        /// </summary>
        /// <param name="FeatureList">The list of features.</param>
        /// <param name="installAction">Type of install of the grand-parent.</param>
        /// <param name="mainGroupName">Name of desired group.</param>
        /// <param name="subGroupName">[optional] Additional sub-grouping if any. May be set to empty.</param>
        /// <returns>A list of the group.</returns>
        private FeatureCollection GetFeatureGroup(FeatureCollection? FeatureList, InstallType installAction, string? mainGroupName, string? subGroupName)
        {
            if (FeatureList == null)
            {
                return new FeatureCollection();
            }

            // Group nodes are looked up by ProductName with an exact, case-sensitive comparison.
            var mainGroup = FeatureList.FirstOrDefault(feature => feature.ProductName == mainGroupName);
            if (mainGroup != null)
            {
                // return first group if no sub-group was specified
                if (string.IsNullOrEmpty(subGroupName))
                {
                    return mainGroup.Children;
                }

                // we have sub-group to be searched for
                return GetFeatureGroup(mainGroup.Children, installAction, subGroupName, "");

            }
            // When the main group is missing, it and its sub-group are created together; there is
            // no need to search the new, empty children.
            mainGroup = new Feature(mainGroupName, installAction);
            FeatureList.AddAscending(mainGroup);

            // return new group if no sub-group was specified
            if (string.IsNullOrEmpty(subGroupName))
            {
                return mainGroup.Children;
            }

            // we have sub-group that we needs to be created first
            var subGroup = new Feature(subGroupName, installAction);
            mainGroup.Children.AddAscending(subGroup);
            return subGroup.Children;
        }

        /// <summary>
        /// Check the kind of install we are doing
        /// </summary>
        /// <param name="instType">product install criteria</param>
        /// <returns>If the selected feature is to be included in overview</returns>
        private static bool IsIncludedInOverview(InstallType instType)
        {
            var rc = false;
            if (instType == InstallType.eInstall ||
                instType == InstallType.eUpdate ||
                instType == InstallType.eMigrate ||
                instType == InstallType.eUninstall)
            {
                rc = true;
            }
            return rc;
        }

        /// <summary>
        /// Determines whether the given features is to be included in the selection tree.
        /// </summary>
        /// <param name="installed">Version number of an installed feature.</param>
        /// <param name="available">Version number of an available feature.</param>
        /// <param name="state">[In] Decription of the state.</param>
        /// <returns>true if the feature is to be displayed</returns>
        private static bool IsIncludedInSelectionTree(Version? installed, Version? available, string? state)
        {
            var rc = false;

            // filter out the right items
            var ZeroData = new Version();
            // The state comparison ignores case. Any value other than "installed" or "new" hides
            // every feature.
            if (string.Compare(state, "installed", true) == 0)
            {
                // only installed and has upgrade available
                if (installed != ZeroData && available > installed)
                {
                    rc = true;
                }
            }
            else if (string.Compare(state, "new", true) == 0)
            {
                // only new not yet installed
                if ((installed == ZeroData) && (available > installed))
                {
                    rc = true;
                }
            }
            return rc;
        }

        /// <summary>
        /// Determines whether the given features is to be included in the selection tree.
        /// </summary>
        /// <param name="name">Feature string.</param>
        /// <param name="token">[In] Decription with state info.</param>
        /// <returns>true if the feature is to be displayed</returns>
        private static bool IsIncludedInSelectionTree(string? name, string token)
        {
            var rc = true;
            if (! string.IsNullOrEmpty(token))
            {
                // When the search text is longer than the name, this branch compares the whole
                // name with the whole token, so it matches only if they are equal ignoring case,
                // which cannot happen with different lengths.
                var len = token.Length;
                if (len <= name.Length)
                {
                    var cmpStr = name.Substring(0, len);
                    if (string.Compare(cmpStr, token, true) != 0)
                    {
                        rc = false;
                    }
                }
                else
                {
                    if (string.Compare(name, token.Substring(0, len), true) != 0)
                    {
                        rc = false;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Accumulates the size of the feature size in MegaBytes.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <param name="action">Install action.</param>
        /// <returns>The total size of the feature.</returns>
        private static double GetFeatureSize(FeatureListFeature feature, InstallType action)
        {
            double featureSize = 0;
            // Sizes are signed bytes, packed plus deployed: install adds the new package, update
            // adds the new one and subtracts the old, uninstall subtracts the old. For example, an
            // update from 30 MB to 45 MB gives +15 MB.
            switch (action)
            {
                case InstallType.eInstall:
                case InstallType.eMigrate:
                    {
                        var featureItem = GetAvailableFeatureItem(feature);
                        featureSize += featureItem.PackedSize + featureItem.DeployedSize;
                    }
                    break;
                case InstallType.eUpdate:
                    {
                        // remove previously installed feature size first
                        var installedFeatureItem = GetInstalledFeatureItem(feature);
                        if (installedFeatureItem != null)
                        {
                            featureSize -= installedFeatureItem.PackedSize + installedFeatureItem.DeployedSize;
                        }

                        // add new available  feature size
                        var availableFeatureItem = GetAvailableFeatureItem(feature);
                        featureSize += availableFeatureItem.PackedSize + availableFeatureItem.DeployedSize;
                    }
                    break;
                case InstallType.eUninstall:
                    {
                        // remove previously installed feature size first
                        var installedFeatureItem = GetInstalledFeatureItem(feature);
                        if (installedFeatureItem != null)
                        {
                            featureSize -= installedFeatureItem.PackedSize + installedFeatureItem.DeployedSize;
                        }
                    }
                    break;
                case InstallType.eSkip:
                    break;
            }
            // Converts to decimal MB to match the units of GetBaseComponentSizeFromBO.
            return featureSize / 1000000.0;
        }

        /// <summary>
        /// Gets the feature name.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <returns>The feature name.</returns>
        private static string GetFeatureName(FeatureListFeature feature)
        {
            return feature.Name;
        }

        /// <summary>
        /// Gets the feature type.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <returns>The feature type.</returns>
        private static string GetFeatureType(FeatureListFeature feature)
        {
            var rc = string.Empty;
            // Only the first feature item's properties are read for the classification.
            var featureAttr = feature.FeatureItem[0]; // this is bad cod - creates assumptions
            if (featureAttr.Properties != null)
            {
                foreach (var featureProperty in featureAttr.Properties)
                {
                    if (featureProperty.Name == "Classification")
                    {
                        rc = featureProperty.Value;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(rc))
            {
                // This placeholder becomes a visible group name, so features without a
                // classification are grouped together under it.
                rc = "Property [Measuring] not found";
            }
            return rc;
        }

        /// <summary>
        /// Gets the feature protcol type.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <returns>The protocol type.</returns>
        public static string GetFeatureProtocol(FeatureListFeature feature)
        {
            // Uses the first item's properties and returns an empty result safely when the
            // feature, its item list or its properties are missing.
            var featureProperty = feature?.FeatureItem?.ElementAtOrDefault(0)?.Properties ?? Array.Empty<PropertyType>();
            var value = Array.Find(featureProperty, property => property.Name == "Protocol")?.Value;

            if (string.IsNullOrWhiteSpace(value))
            {
                return "Property [Protocol] not found";
            }

            // The value "ethernetip", in any case, is shown with its display spelling; all other
            // values are returned unchanged.
            if (value.Equals("ethernetip", StringComparison.InvariantCultureIgnoreCase))
            {
                return "EtherNet/IP";
            }

            return value;
        }

        /// <summary>
        /// Defines the initial state of the install feature depending on the current state of the product 
        /// and the available update features.
        /// </summary>
        /// <param name="installed">Version number of an installed feature.</param>
        /// <param name="available">Version number of an available feature.</param>
        /// <returns>The initial skip/install/etc. install type.</returns>
        public static InstallType GetInitialInstallType(Version? installed, Version? available)
        {
            var type = InstallType.eSkip;
            // An all-zero Version means "not present". Install applies when only the available
            // version exists, update only when the available version is strictly higher, and
            // everything else is skip.
            var zeroVersion = new Version();

            // filter out the right items
            if ((installed == zeroVersion) && (available != zeroVersion))
            {
                type = InstallType.eInstall;
            }
            else if (installed != zeroVersion && available != zeroVersion && available > installed)
            {
                type = InstallType.eUpdate;
            }
            return type;
        }

        /// <summary>
        /// Gets the user's install (choice) type from the feature and package settings.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <returns>The install/skip type.</returns>
        public static InstallType GetUserInstallType(FeatureListFeature feature)
        {
            var installed = GetInstalledFeatureItem(feature);
            var available = GetAvailableFeatureItem(feature);

            // A feature with no installed item counts as selected only when its available package
            // is asked to become local.
            if (installed == null)
            {
                if (available.NewState != PackageStateType.local)
                {
                    return InstallType.eSkip;
                }
                return InstallType.eInstall;
            }

            // An action counts only when the new state actually differs from the current state and
            // is marked as specified, so a freshly initialised skip is read back as skip.
            bool changed = (installed.NewState != installed.State && installed.NewStateSpecified) ||
                (available.NewState != available.State && available.NewStateSpecified);
            if (changed && available.NewState == PackageStateType.absent)
            {
                return InstallType.eUninstall;
            }
            if (changed && available.NewState == PackageStateType.local)
            {
                return InstallType.eUpdate;
            }
            return InstallType.eSkip;
        }

        /// <summary>
        /// Determines whether a feature is installed based on installed and available package states and versions.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <returns>true if feature is already installed.</returns>
        private static bool IsFeatureInstalled(FeatureListFeature feature)
        {
            var rc = false;

            // get features from BO
            var installed = GetInstalledFeatureItem(feature);
            var available = GetAvailableFeatureItem(feature);
            if (installed != null)
            {
                // A feature whose installed item is being removed still counts as installed when
                // its available package is set to become cached or local in its place, which is
                // what an update does.
                if ((installed.NewState == PackageStateType.absent) && installed.NewStateSpecified)
                {
                    if (((available.NewState == PackageStateType.cached) || (available.NewState == PackageStateType.local)) && available.NewStateSpecified)
                    {
                        rc = true;
                    }
                }
                else
                {
                    // the new state is anything other than "absent" and
                    // NewStateSpecified
                    rc = true;
                }
            }
            else
            {
                if ((available.NewState == PackageStateType.cached) || (available.NewState == PackageStateType.local))
                {
                    if (available.NewStateSpecified)
                    {
                        // BO requests to install
                        rc = true;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Sets the install type into BO feature item.
        /// </summary>
        /// <param name="feature">BO feature.</param>
        /// <param name="installType">New item install type to set.</param>
        private void SetInstallTypeInBO(FeatureListFeature feature, InstallType installType)
        {
            _logger.LogDebug("SetInstallTypeInBO({0}, {1})", feature.Name, installType);
            PackagePropertiesType installedPackage = null, availablePackage = null;
            switch (installType)
            {
                case InstallType.eInstall:
                case InstallType.eMigrate:
                    availablePackage = GetAvailableFeatureItem(feature);
                    availablePackage.NewStateSpecified = true;
                    availablePackage.NewState = PackageStateType.local;
                    _logger.LogDebug("Setting new state '{0}' to available feature item...", availablePackage.State);
                    break;

                case InstallType.eUpdate:
                    installedPackage = GetInstalledFeatureItem(feature);
                    availablePackage = GetAvailableFeatureItem(feature);
                    // When the installed and available items are the same object, there is nothing
                    // to replace, so the states are left unchanged.
                    if (availablePackage != installedPackage)
                    {
                        if (installedPackage != null)
                        {
                            installedPackage.NewStateSpecified = true;
                            installedPackage.NewState = PackageStateType.absent;
                        }
                        availablePackage.NewStateSpecified = true;
                        availablePackage.NewState = PackageStateType.local;
                    }
                    break;

                case InstallType.eUninstall:
                    installedPackage = GetInstalledFeatureItem(feature);
                    availablePackage = GetAvailableFeatureItem(feature);
                    if (installedPackage != null)
                    {
                        installedPackage.NewStateSpecified = true;
                        installedPackage.NewState = PackageStateType.absent;
                    }
                    // The available package keeps its current state, so the uninstall does not
                    // pull in the new version.
                    if (availablePackage != installedPackage)
                    {
                        availablePackage.NewStateSpecified = true;
                        availablePackage.NewState = availablePackage.State;
                    }
                    break;

                case InstallType.eSkip:
                    installedPackage = GetInstalledFeatureItem(feature);
                    availablePackage = GetAvailableFeatureItem(feature);
                    if (installedPackage != null)
                    {
                        _logger.LogDebug("Setting new state '{0}' to installed feature item...", installedPackage.State);
                        // installed state unchanged
                        installedPackage.NewStateSpecified = true;
                        installedPackage.NewState = installedPackage.State;
                    }
                    // always processed
                    availablePackage.NewStateSpecified = true;
                    availablePackage.NewState = availablePackage.State; // available.State == installed.State
                    _logger.LogDebug("Setting new state '{0}' to available feature item...", availablePackage.State);
                    break;

                default:
                    break;
            }
        }
    }
}
