/*
 * Lists every label template from a fresh LabelTemplates as items in a list view and hands the
 * chosen definition to the owning MainWindow. Changing the selection shows the window's next
 * button. Double-clicking an item moves on at once. Init can be called again to rebuild the list.
 */
using System.Windows;
using System.Windows.Controls;

namespace LabelDesigner
{
    /// <summary>
    /// Interaktionslogik für LabelSelection_View.xaml
    /// </summary>
    public partial class LabelSelection_View : UserControl
    {        
        /// <summary>
        /// Assigned by the owner after construction. It must be set before the user can change the
        /// selection, because listViewLabels_SelectionChanged calls it directly.
        /// </summary>
        public MainWindow mainWindow;
        public LabelTemplates labelTemplates = new LabelTemplates();
        // Gibt das gewählte Labeldefinition zurück, falls etwas gewählt wurde. Sonst wird null zurück geliefert
        public LabelDefinition GetDefinition()
        {
            // A SelectedIndex of -1 means nothing is chosen. The cast holds because Init adds only
            // LabelSelection_Item objects.
            if (listViewLabels.SelectedIndex >= 0) return ((LabelSelection_Item)listViewLabels.SelectedItem).labelDefinition;
            else return null;
        }

        public LabelSelection_View()
        {            
            InitializeComponent();
            Init();
        }

        public void Init()
        {
            listViewLabels.Items.Clear();
            // Recreated so that each call reads the templates anew instead of reusing the field's
            // first instance.
            labelTemplates = new LabelTemplates();
            foreach (LabelDefinition ld in labelTemplates.labelDefinition)
            {
                LabelSelection_Item newItem = new LabelSelection_Item(ld);
                newItem.MouseDoubleClick += item_MouseDoubleClick;

                listViewLabels.Items.Add(newItem);
            }
        }

        void item_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {            
            if (mainWindow != null) mainWindow.GoNext();
        }

        private void listViewLabels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mainWindow.ShowNextButton();
        }
    }
}
