using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq;

namespace EmbeddedUI.Models
{
    /// <summary>
    /// A node of the feature tree: a package with its versions and action, or a group. A group's
    /// action is the common action of its children, or eIndeterminate when they differ.
    /// </summary>
    public class Feature : ObservableObject
    {
        private InstallType _installAction;
        private InstallType _initialInstallAction;

        public Feature(string productName, string installedVersion, string availableVersion, bool isGroup, int boListIndex, InstallType installAction, double size = 0)
        {
            ProductName = productName;
            InstalledVersion = installedVersion;
            AvailableVersion = availableVersion;
            IsGroup = isGroup;
            BoListIndex = boListIndex;
            Size = size;
            _installAction = installAction;
            _initialInstallAction = installAction;
            Children = new FeatureCollection(this);
        }

        /// <summary>
        /// Creates a group node, which has no BO entry behind it.
        /// </summary>
        public Feature(string productName, InstallType installAction)
            : this(productName, string.Empty, string.Empty, true, -1, installAction)
        {
        }

        public string ProductName { get; }

        public string InstalledVersion { get; }

        public string AvailableVersion { get; }

        public bool IsGroup { get; }

        /// <summary>
        /// The position of the feature in the BO list, or -1 for a group.
        /// </summary>
        public int BoListIndex { get; }

        /// <summary>
        /// The signed size of the action in megabytes.
        /// </summary>
        public double Size { get; }

        public FeatureCollection Children { get; }

        public Feature? Parent { get; internal set; }

        /// <summary>
        /// Setting a group's action sets the action of all its children.
        /// </summary>
        public InstallType InstallAction
        {
            get
            {
                if (Children.Count == 0)
                {
                    return _installAction;
                }
                var first = Children[0].InstallAction;
                return Children.All(child => child.InstallAction == first) ? first : InstallType.eIndeterminate;
            }
            set
            {
                _installAction = value;
                foreach (var child in Children)
                {
                    child.InstallAction = value;
                }
                OnInstallActionChanged();
            }
        }

        /// <summary>
        /// Tells whether the action differs from the one at the last Initialize().
        /// </summary>
        public bool IsInstallActionModified => InstallAction != _initialInstallAction;

        /// <summary>
        /// Takes the current actions of this node and its children as their initial ones.
        /// </summary>
        public void Initialize()
        {
            foreach (var child in Children)
            {
                child.Initialize();
            }
            _initialInstallAction = InstallAction;
            OnPropertyChanged(nameof(IsInstallActionModified));
        }

        private void OnInstallActionChanged()
        {
            OnPropertyChanged(nameof(InstallAction));
            OnPropertyChanged(nameof(IsInstallActionModified));
            Parent?.OnInstallActionChanged();
        }
    }
}
