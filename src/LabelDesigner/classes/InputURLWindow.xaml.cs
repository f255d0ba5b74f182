/*
 * Asks for the text of a QR code or barcode: OK closes with DialogResult true, Cancel with false.
 */
using System.Windows;

namespace LabelDesigner.classes
{
    /// <summary>
    /// Interaction logic for InputURLWindow.xaml
    /// </summary>
    public partial class InputURLWindow : Window
    {
        public InputURLWindow()
        {
            InitializeComponent();
            labelInput.Content = Localization.getString("ENTER_TEXT", App.sLanguage);
            buttonOK.Content = Localization.getString("OK", App.sLanguage);
            buttonCancel.Content = Localization.getString("CANCEL", App.sLanguage);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
