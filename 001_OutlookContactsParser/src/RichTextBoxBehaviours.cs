/*
 * Lets XAML bind a FlowDocument into a RichTextBox through the DocumentXaml attached property.
 * Each new value has its PageWidth bound to the box's rendered width before it becomes the box's
 * Document, so text wraps to the control and not to a fixed page width.
 */
using System.Windows;

using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Controls;


namespace OutlookContactsParser
{
    public class RichTextBoxBehaviours : DependencyObject
    {
        public static readonly DependencyProperty DocumentXamlProperty = 
            DependencyProperty.RegisterAttached("DocumentXaml", typeof(FlowDocument), typeof(RichTextBoxBehaviours), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = (obj, e) =>
                {
                    var richTextBox = (RichTextBox)obj;
                    var doc = GetDocumentXaml(richTextBox);
                    // Setting the value to null makes this call throw, so the property must always
                    // hold a document. The FindAncestor binding resolves only once the document
                    // has the RichTextBox as an ancestor, which the next line sets up.
                    doc.SetBinding(FlowDocument.PageWidthProperty, new Binding
                    {
                        Path = new PropertyPath(FrameworkElement.ActualWidthProperty),
                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(System.Windows.Controls.RichTextBox), }
                    });
                    richTextBox.Document = doc;
                }
            });

        public static FlowDocument GetDocumentXaml(DependencyObject obj)
        {
            return (FlowDocument)obj.GetValue(DocumentXamlProperty);
        }

        public static void SetDocumentXaml(DependencyObject obj, FlowDocument value)
        {
            obj.SetValue(DocumentXamlProperty, value);
        }
    }
}
