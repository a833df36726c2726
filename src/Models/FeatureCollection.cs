using System;
using System.Collections.ObjectModel;

namespace EmbeddedUI.Models
{
    /// <summary>
    /// The features of one tree level, kept in name order. A group's children know the group as
    /// their parent, so a changed action reaches the group's display.
    /// </summary>
    public class FeatureCollection : ObservableCollection<Feature>
    {
        private readonly Feature? _owner;

        public FeatureCollection()
        {
        }

        public FeatureCollection(Feature owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Inserts the feature after every feature whose name sorts before or equal to its own.
        /// </summary>
        public void AddAscending(Feature feature)
        {
            feature.Parent = _owner;
            int index = 0;
            while (index < Count && string.Compare(this[index].ProductName, feature.ProductName, StringComparison.OrdinalIgnoreCase) <= 0)
            {
                index++;
            }
            Insert(index, feature);
        }
    }
}
