using EmbeddedUI.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// Turns a feature's action into the index of its menu entry and back; the entries stand in
    /// the order of InstallType. An empty selection, as while the list is rebuilt, changes nothing.
    /// </summary>
    public class InstallTypeIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (int)(InstallType)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (int)value >= 0 ? (InstallType)(int)value : Binding.DoNothing;
    }
}
