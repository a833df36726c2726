/*
 * Defines the contract for reading installer features: drivers are acquired and released
 * asynchronously, and features can be grouped, summarized, checked for uninstall state and saved.
 */
using EmbeddedUI.Models;
using System.IO;
using System.Threading.Tasks;

namespace EmbeddedUI.Services
{
    public interface IFeatureProvider
    {
        string BurnFeatureList { get; }
        bool IsAcquired { get; }
        Task AcquireDriversAsync();
        Task ReleaseDriversAsync();
        FeatureModel GroupBy(FeatureListGrouping key);
        Task<FeatureModel> GetFeatureOverviewAsync(bool isBaseComponentsIncluded = true);
        bool IsAllFeaturesUninstalled();
        void SaveFeatureList(FeatureModel feature, TextWriter? writer = null);
    }
}
