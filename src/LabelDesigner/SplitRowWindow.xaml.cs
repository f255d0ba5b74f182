/*
 * Dialog that previews one strip row scaled to fit, lets the user pick how many rows to cut it
 * into and set each row's height by dragging splitters or typing millimetres. The caller hands
 * over the row, its list and its position through SetStripRow before the window loads.
 * Window_Loaded sizes the preview with ShowStripRow and builds the rows with ShowAllRows, which
 * runs again whenever the count changes. selectedLabelIndex ties the clicked label, the height
 * editor and the keys together, and SplitRow turns preview pixel heights back into strip units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ralleza;
using System.Xml.Linq;
namespace LabelDesigner
{
    /// <summary>
    /// Interaktionslogik für SplitRowWindow.xaml
    /// </summary>
    public partial class SplitRowWindow : Window
    {
        private StripRow stripRow;
        public StripRows stripRows;
        private int iPosition;
        private List<Label> labels;
        /// <summary>
        /// Index into labels and rows of the row being edited, or -1 when no row is selected.
        /// </summary>
        private int selectedLabelIndex;
        private List<GridSplitter> gridSplitters;

        /// <summary>
        /// Row definitions in display order, kept apart from the grid so that ApplyHeightValue can
        /// empty the grid's collection and add them back.
        /// </summary>
        private List<RowDefinition> rows;
        /// <summary>
        /// Full width and height of the strip row in thousandths of a millimetre, since the size
        /// label divides them by 1000 before adding mm.
        /// </summary>
        private int iStartCellWidth;
        private int iStartCellHeight;
        private double dStartCellHeightMM;
        private float pixelProMM;

        public SplitRowWindow()
        {
            InitializeComponent();
            integerUpCellCount.Value = 2;
            ShowInTaskbar = false;
            Topmost = true;

            Translate();
        }

        public void Translate()
        {
            // Texts come from Localization in the language held in App.sLanguage; a key with no
            // entry is shown as the key itself.
            labelCountRows.Content = Localization.getString("NUMBER_OF_ROWS", App.sLanguage);
            buttonCancel.Content = Localization.getString("CANCEL", App.sLanguage);
            buttonOK.Content = Localization.getString("OK", App.sLanguage);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
        }

        /// <summary>
        /// Must be called before the window loads, because Window_Loaded reads stripRow to size the
        /// preview.
        /// </summary>
        public void SetStripRow(StripRow row, StripRows rows, int iPos)
        {
            stripRow = row;
            stripRows = rows;
            iPosition = iPos;
        }

        private void ShowStripRow()
        {
            iStartCellWidth = stripRow.GetFullWidth();
            iStartCellHeight = 0;
            int.TryParse(stripRow.Height, out iStartCellHeight);

            // A height of 12500 shows as 12.5 mm.
            labelSize.Content = (iStartCellWidth / 1000.0).ToString() + " mm x " + (iStartCellHeight / 1000.0).ToString() + " mm";

            // The longer side fills the free area minus 20 px and the other side follows the
            // aspect ratio: a 100000 by 20000 row in a 460 px wide area gets 440 by 88 px.
            if (iStartCellWidth > iStartCellHeight)
            {
                gridCellCountPreview.Width = gridDesktop.ActualWidth - 20;
                gridCellCountPreview.Height = (float)iStartCellHeight / (float)iStartCellWidth * (float)gridCellCountPreview.Width;
            }
            else
            {
                gridCellCountPreview.Height = gridDesktop.ActualHeight - 20;
                gridCellCountPreview.Width = (float)iStartCellWidth / (float)iStartCellHeight * (float)gridCellCountPreview.Height;
            }

            dStartCellHeightMM = iStartCellHeight / 1000.0;

            pixelProMM = (float)gridCellCountPreview.Height * 1000.0f /  (float)dStartCellHeightMM;
        }

        private void ShowAllRows()
        {
            gridCellCountPreview.UseLayoutRounding = false;
            gridCellCountPreview.Children.Clear();
            gridCellCountPreview.ColumnDefinitions.Clear();
            gridCellCountPreview.RowDefinitions.Clear();

            rows = new List<RowDefinition>();
            labels = new List<Label>();
            gridSplitters = new List<GridSplitter>();

            gridCellCountPreview.ClipToBounds = true;
            
            selectedLabelIndex = -1;
            Helpfunctions.Refresh(gridCellCountPreview);
            doubleUpDownCellHeight.Maximum = dStartCellHeightMM;
            // Every row starts with the same star value, one share of the preview height, so at
            // first the star values equal pixel heights, which is how gridCellCountPreviewUpdated
            // and ApplyHeightValue read them.
            double dCellHeight = gridCellCountPreview.Height / integerUpCellCount.Value.Value;

            for (int i = 0; i < integerUpCellCount.Value; i++)
            {                
                Label label = new Label();
                label.MouseDown += new System.Windows.Input.MouseButtonEventHandler(label_MouseDown);
                Grid.SetRow(label, i);
                Grid.SetRowSpan(label, 1);
                label.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                label.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                label.Width = double.NaN;
                label.Height = double.NaN;
                labels.Add(label);
                gridCellCountPreview.Children.Add(label);

                GridSplitter gridSplitter = new GridSplitter();
                gridSplitter.ResizeDirection = GridResizeDirection.Rows;
                // Because it sits at the bottom of row i with BasedOnAlignment, the splitter
                // resizes row i against row i + 1.
                gridSplitter.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                gridSplitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                Grid.SetRow(gridSplitter, i);
                gridSplitter.ResizeBehavior = GridResizeBehavior.BasedOnAlignment;
                gridSplitter.Height = 3;
                gridSplitter.Width = double.NaN;
                gridSplitter.Background = Brushes.Gray;
                gridSplitter.DragIncrement = 0.5;
                gridSplitter.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(gridSplitter_DragStarted);
                gridSplitter.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(gridSplitter_DragDelta);
                gridSplitter.IsTabStop = false;
                gridSplitters.Add(gridSplitter);

                // The last row's splitter stays in gridSplitters but is never placed in the grid,
                // so nothing sits on the bottom edge.
                if (i < integerUpCellCount.Value - 1)
                {
                    gridCellCountPreview.Children.Add(gridSplitter);
                }

                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(dCellHeight, GridUnitType.Star);
                rowDefinition.MinHeight = 3;
                gridCellCountPreview.RowDefinitions.Add(rowDefinition);
                rows.Add(rowDefinition);
            }
            gridCellCountPreviewUpdated();
        }

        private void gridSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (selectedLabelIndex >= 0 && selectedLabelIndex < gridCellCountPreview.ColumnDefinitions.Count)
            {
                ColumnDefinition columnDefinition = gridCellCountPreview.ColumnDefinitions[selectedLabelIndex];
                double dHeight = System.Math.Round(columnDefinition.Width.Value * GetProportionGridPixelMM(), 1);
                doubleUpDownCellHeight.Value = dHeight;
            }
        }

        private void gridSplitter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Starting a drag drops the selection, which clears the label highlight and lets the
            // next layout update hide the height editor.
            selectedLabelIndex = -1;
            UpdateLabelsColor();
        }

        private double GetProportionGridPixelMM()
        {
            // Millimetres per preview pixel: a 20 mm row shown 88 px high gives about 0.227, so a
            // row of 44 px reads as 10.0 mm.
            return dStartCellHeightMM / gridCellCountPreview.ActualHeight;
        }

        private void integerUpCellCount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // An emptied field keeps the preview of the last count
            if (integerUpCellCount.Value != null) ShowAllRows();
        }

        /// <summary>
        /// Replaces stripRow in stripRows with one clone per preview row, each sized from its share
        /// of the preview's measured height.
        /// </summary>
        public void SplitRow()
        {
            double actualHeight = gridCellCountPreview.ActualHeight;
            int originalHeight = 0;
            int.TryParse(stripRow.Height, out originalHeight);
            stripRows.StripRow_List.Remove(stripRow);

            string strTopOffset = stripRow.TopOffset;
            string strBottomOffset = stripRow.BottomOffset;
            // Offsets are zeroed before cloning so that inner rows get none; only the bottom clone
            // gets the old bottom offset, and only the top clone gets the old top offset.
            stripRow.TopOffset = "0";
            stripRow.BottomOffset = "0";

            // Rows are walked from bottom to top and each clone is inserted at the same position,
            // pushing the earlier ones down, so the final order matches the preview from top to
            // bottom.
            for (int i = gridCellCountPreview.RowDefinitions.Count - 1; i >= 0; i--)
            {
                // The pixel share is scaled back to strip units and rounded per row; for example,
                // 44 of 88 px of a 20000 high row gives 10000. Rounding can make the sum differ
                // slightly from the original height.
                int iNewHeight = (int)System.Math.Round(gridCellCountPreview.RowDefinitions[i].ActualHeight * originalHeight / actualHeight);

                StripRow newStripRow = stripRow.Clone();
                newStripRow.Height = iNewHeight.ToString();
                if (i == gridCellCountPreview.RowDefinitions.Count - 1)
                    newStripRow.BottomOffset = strBottomOffset;
                if (i == 0)
                    newStripRow.TopOffset = strTopOffset;
                foreach (StripCells cells in newStripRow.StripCells_List)
                {
                    foreach (StripCell cell in cells.StripCell_List)
                    {
                        // For bitmap contents, the cell width and the new row height are converted
                        // with Helpfunctions.SizeValueToPixelValue and passed with the decoded
                        // image to Helpfunctions.FormatImage, and the result replaces the stored
                        // bytes.
                        if(cell.content != null && cell.content.Bitmap_Content != null)
                        {
                            System.Drawing.Image original = Helpfunctions.byteArrayToImage(cell.content.Bitmap_Content.bits.bitmapByteArray);

                            int iWidth = 0;
                            int.TryParse(cell.Width, out iWidth);
                            float fWidth = Helpfunctions.SizeValueToPixelValue(iWidth);
                            int iHeight = 0;
                            int.TryParse(newStripRow.Height, out iHeight);
                            float fHeight = Helpfunctions.SizeValueToPixelValue(iHeight);

                            System.Drawing.Image newImage = Helpfunctions.FormatImage(original, fWidth, fHeight);
                            cell.content.Bitmap_Content.bits.bitmapByteArray = Helpfunctions.imageToByteArray(newImage);
                            original.Dispose();
                            newImage.Dispose();
                        }

                    }
                }
                stripRows.StripRow_List.Insert(iPosition, newStripRow);
            }
            stripRow = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowStripRow();
            ShowAllRows();            
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the dialog with a true result; the split itself is done by SplitRow.
            DialogResult = true;
        }

        /// <summary>
        /// Runs after every layout pass. It shows the height editor only while a row is selected,
        /// takes the OK button out of focus and tab order during that time, and refreshes each
        /// label's millimetre text.
        /// </summary>
        private void gridCellCountPreviewUpdated()
        {
            if (selectedLabelIndex == -1)
            {
                doubleUpDownCellHeight.Visibility = Visibility.Hidden;
                buttonOK.Focusable = true;
                buttonOK.IsTabStop = true;
            }
            else
            {
                doubleUpDownCellHeight.Visibility = Visibility.Visible;
                buttonOK.Focusable = false;
                buttonOK.IsTabStop = false;
            }

            for (int i = 0; i < gridCellCountPreview.RowDefinitions.Count; i++)
            {
                RowDefinition rowDefinition = gridCellCountPreview.RowDefinitions[i];
                Label label = labels[i];
                // Rows under 40 star units get font size 9, and all others get 11.
                if (rowDefinition.Height.Value < 57)
                {
                    if(rowDefinition.Height.Value < 40)
                        label.FontSize = 9;
                    else
                        label.FontSize = 11;
                }
                else
                    label.FontSize = 11;
                double dHeight = System.Math.Round(rowDefinition.Height.Value * GetProportionGridPixelMM(), 1);
                if (!double.IsNaN(dHeight) && dHeight != 0)
                    label.Content = dHeight.ToString("0.0") + " mm";
            }
        }

        private void gridCellCountPreview_LayoutUpdated(object sender, EventArgs e)
        {
            gridCellCountPreviewUpdated();
        }

        private void UpdateLabelsColor()
        {
            int i = 0;
            foreach (Label label in labels)
            {
                if (i == selectedLabelIndex)
                {
                    label.Foreground = System.Windows.Media.Brushes.Green;
                    label.FontWeight = FontWeights.Bold;

                    selectedLabelIndex = i;

                    // Selecting a row loads its height in millimetres into the editor and focuses
                    // it; setting Value can also run ApplyHeightValue through the ValueChanged
                    // handler.
                    RowDefinition row = gridCellCountPreview.RowDefinitions[i];
                    double dHeight = System.Math.Round(row.Height.Value * GetProportionGridPixelMM(), 1);
                    doubleUpDownCellHeight.Value = dHeight;
                    doubleUpDownCellHeight.Focus();
                }
                else
                {
                    label.Foreground = System.Windows.Media.Brushes.Black;
                    label.FontWeight = FontWeights.Normal;
                }
                i++;
            }
        }

        private void label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int i = 0;
            foreach (Label label in labels)
            {
                if (sender == label)
                {
                    selectedLabelIndex = i;
                    break;
                }
                i++;
            }
            UpdateLabelsColor();
            gridCellCountPreviewUpdated();
            doubleUpDownCellHeight.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            
            // Marking the event handled keeps it from bubbling up to gridDesktop_MouseDown, which
            // would clear the selection again.
            e.Handled = true;
        }



        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A click on the empty area around the preview clears the selection, and the editor is
        /// hidden on the next layout update.
        /// </summary>
        private void gridDesktop_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            selectedLabelIndex = -1;
            foreach (Label label in labels)
            {
                label.FontWeight = FontWeights.Normal;
                label.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        private void ApplyHeightValue()
        {
            if (doubleUpDownCellHeight.Visibility == Visibility.Visible)
            {
                if (doubleUpDownCellHeight.Value != null && selectedLabelIndex >= 0)
                {
                    // Typed values are rounded to 0.1 mm; writing the rounded value back re-enters
                    // this method through ValueChanged when it differs.
                    doubleUpDownCellHeight.Value = System.Math.Round(doubleUpDownCellHeight.Value.Value, 1);

                    gridCellCountPreview.ColumnDefinitions.Clear();
                    gridCellCountPreview.RowDefinitions.Clear();

                    RowDefinition changedRow;
                    RowDefinition secondRow;

                    // The selected row trades height with the row below it, or the last row with
                    // the one above it, so the sum of the star values stays the same.
                    if (selectedLabelIndex < rows.Count - 1)
                    {
                        changedRow = rows[selectedLabelIndex];
                        secondRow = rows[selectedLabelIndex + 1];
                    }
                    else
                    {
                        changedRow = rows[selectedLabelIndex];
                        secondRow = rows[selectedLabelIndex - 1];
                    }

                    double dOldHeight = changedRow.Height.Value;
                    double dOldHeight2 = secondRow.Height.Value;
                    // For example, at 0.25 mm per pixel with rows of 44 and 44, typing 8 mm gives
                    // 32 and the neighbour 56. A change that would leave either row at zero or
                    // less is ignored.
                    double dNewHeight = doubleUpDownCellHeight.Value.Value / GetProportionGridPixelMM();
                    double dNewHeight2 = dOldHeight2 + (dOldHeight - dNewHeight);

                    if (dNewHeight > 0 && dNewHeight2 > 0)
                    {
                        changedRow.Height = new GridLength(dNewHeight, GridUnitType.Star);
                        secondRow.Height = new GridLength(dNewHeight2, GridUnitType.Star);
                    }

                    foreach (RowDefinition rowDef in rows)
                    {
                        gridCellCountPreview.RowDefinitions.Add(rowDef);
                    }
                }
            }
        }

        private void doubleUpDownCellHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ApplyHeightValue();
        }

        private void doubleUpDownCellHeight_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Tab applies the value and moves the selection to the next row, wrapping from the
            // last row to the first.
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                ApplyHeightValue();
                selectedLabelIndex++;
                if (selectedLabelIndex >= rows.Count)
                    selectedLabelIndex = 0;

                UpdateLabelsColor();
                doubleUpDownCellHeight.Focus();
                Helpfunctions.Refresh(doubleUpDownCellHeight);
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Return)
            {

                // Return refreshes the current row once, then clears the selection and repaints
                // every label black.
                UpdateLabelsColor();
                selectedLabelIndex = -1;
                UpdateLabelsColor();
                e.Handled = true;
            }
        }

        private void integerUpCellCount_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus given to the row count box is passed straight on to the height editor.
            doubleUpDownCellHeight.Focus();
        }
    }
}
