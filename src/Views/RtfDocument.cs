/*
 * Registers an attached string property whose change callback parses the new value as RTF into the
 * RichTextBox's existing FlowDocument. The load replaces everything between ContentStart and
 * ContentEnd. GetText only returns the stored string and does not read the document back.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EmbeddedUI.Views
{
    /// <summary>
    /// Loads an RTF text into a RichTextBox, whose document cannot be bound directly.
    /// </summary>
    public static class RtfDocument
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(RtfDocument), new PropertyMetadata(null, OnTextChanged));

        public static string GetText(DependencyObject element) => (string)element.GetValue(TextProperty);

        public static void SetText(DependencyObject element, string value) => element.SetValue(TextProperty, value);

        private static void OnTextChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // The cast means this property works only on a RichTextBox. Attached to any other
            // element, it throws InvalidCastException when the value changes.
            var document = ((RichTextBox)element).Document;
            // A null value is loaded as an empty string. Encoding.ASCII turns every character
            // above 127 into a question mark before the RTF parser sees it.
            using var stream = new MemoryStream(Encoding.ASCII.GetBytes((string)e.NewValue ?? string.Empty));
            new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.Rtf);
        }
    }
}
