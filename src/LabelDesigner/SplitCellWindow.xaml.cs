/*
 * Dialog that splits one strip cell into several side-by-side cells. SetStripCell stores the cell,
 * its row, its owning list and its position before the window loads. On load, a preview grid is
 * sized to the cell's aspect ratio and gets one star column per chosen count, each with a label
 * showing its width in mm and gray splitters between them. The user drags splitters, or picks a
 * column and types its width. SplitCell, called separately, replaces the original cell with clones
 * whose widths follow the preview columns' proportions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LabelDesigner;
using ralleza;
using System.Windows.Threading;


namespace LabelDesigner
{
    /// <summary>
    /// Interaction logic for SplitCellWindow.xaml
    /// </summary>
    public partial class SplitCellWindow : Window
    {
        /// <summary>
        /// The cell to split, its row and its owning list. All are set by SetStripCell and read
        /// from Window_Loaded onward.
        /// </summary>
        StripCells stripCells;
        StripCell stripCell;
        StripRow stripRow;
        /// <summary>
        /// Index in stripCells.StripCell_List at which SplitCell inserts the new cells.
        /// </summary>
        int iPosition;

        /// <summary>
        /// labels, gridSplitters and columns run parallel by column index. All three are rebuilt
        /// together in ShowAllColumns.
        /// </summary>
        List<Label> labels;
        /// <summary>
        /// Column chosen for typed width entry, or -1 for none. gridCellCountPreviewUpdated shows
        /// or hides the width box from it.
        /// </summary>
        int selectedLabelIndex;
        List<GridSplitter> gridSplitters;
        List<ColumnDefinition> columns;
        /// <summary>
        /// Original cell size in micrometres, parsed from the cell's and row's strings. It stays 0
        /// when parsing fails.
        /// </summary>
        int iStartCellWidth;
        int iStartCellHeight;
        /// <summary>
        /// The same size in millimetres. The width is the full span that GetProportionGridPixelMM
        /// spreads over the preview.
        /// </summary>
        double dStartCellWidthMM;
        double dStartCellHeightMM;
        float pixelProMM;

        public SplitCellWindow()
        {
            InitializeComponent();

            integerUpCellCount.Value = 2;

            ShowInTaskbar = false;
            Topmost = true;
        }

        /// <summary>
        /// Only stores the context. Nothing is read until Window_Loaded, so this must be called
        /// before the window is shown.
        /// </summary>
        public void SetStripCell(StripCell cell, StripRow row, StripCells cells, int iPos)
        {
            stripCells = cells;
            stripCell = cell;
            stripRow = row;
            iPosition = iPos;
        }

        private void ShowStripCell()
        {
            // Zellengröße in µm
            iStartCellWidth = 0;
            // Sizes are stored as strings in micrometres, so "25400" becomes 25.4 mm in the size
            // caption.
            int.TryParse(stripCell.Width, out iStartCellWidth);
            iStartCellHeight = 0;
            int.TryParse(stripRow.Height, out iStartCellHeight);

            labelSize.Content = (iStartCellWidth / 1000.0) + " mm x " + (iStartCellHeight / 1000.0) + " mm";

            // Fits the preview to the longer side. For example, a 50000 x 20000 µm cell on a
            // 420-pixel-wide desktop gets width 400 and height 20000 / 50000 * 400 = 160.
            if (iStartCellWidth > iStartCellHeight)
            {
                gridCellCountPreview.Width = gridDesktop.ActualWidth - 20;
                gridCellCountPreview.Height = ((float)iStartCellHeight / (float)iStartCellWidth) * (float)gridCellCountPreview.Width;
            }
            else
            {
                gridCellCountPreview.Height = gridDesktop.ActualHeight - 20;
                gridCellCountPreview.Width = ((float)iStartCellWidth / (float)iStartCellHeight) * (float)gridCellCountPreview.Height;
            }
            dStartCellWidthMM = iStartCellWidth / 1000.0;
            dStartCellHeightMM = iStartCellHeight / 1000.0;

            // Preview pixels per millimetre. For example, 400 pixels over 50 mm gives 8.
            pixelProMM = ((float)gridCellCountPreview.Width * 1000)/ ((float)iStartCellWidth);
            Translate();
        }

        /// <summary>
        /// Fills the captions from Localization in the current App.sLanguage.
        /// </summary>
        public void Translate()
        {
            labelCountCells.Content = Localization.getString("NUMBER_OF_COLUMNS", App.sLanguage);
            buttonCancel.Content = Localization.getString("CANCEL", App.sLanguage);
            buttonOK.Content = Localization.getString("OK", App.sLanguage);
        }

        private void ShowAllColumns()
        {
            // Rebuilds the preview from scratch for the current count, which drops any earlier
            // widths and the selection.
            gridCellCountPreview.UseLayoutRounding = false;
            gridCellCountPreview.Children.Clear();
            gridCellCountPreview.ColumnDefinitions.Clear();
            columns = new List<ColumnDefinition>();
            labels = new List<Label>();
            gridSplitters = new List<GridSplitter>();
            gridCellCountPreview.ClipToBounds = true;
            selectedLabelIndex = -1;

            Helpfunctions.Refresh(gridCellCountPreview);
            // A single column can never be set wider than the whole cell.
            doubleUpDownCellWidth.Maximum = dStartCellWidthMM;

            // Every column starts with the same star weight, so the split starts even. Because the
            // weights sum to the preview width, each Width.Value reads as pixels, which the mm
            // conversions rely on. For example, width 400 and count 4 gives 100 each.
            double dColumnWidth = gridCellCountPreview.Width / (int)integerUpCellCount.Value;

            for (int iColumn = 0; iColumn < (int)integerUpCellCount.Value; iColumn++)
            {
                // Label mit der Breite des Feldes hinzufügen
                Label label = new Label();
                // Clicking a column's label selects that column for width entry.
                label.MouseDown += new System.Windows.Input.MouseButtonEventHandler(label_MouseDown);
                Grid.SetColumn(label, iColumn);
                Grid.SetColumnSpan(label, 1);
                label.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                label.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                label.Width = double.NaN;
                label.Height = double.NaN;
                labels.Add(label);

                gridCellCountPreview.Children.Add(label);


                // Gridsplitter erstellen
                GridSplitter gridSplitter = new GridSplitter();
                gridSplitter.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                gridSplitter.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                Grid.SetColumn(gridSplitter, iColumn);
                // With right alignment, BasedOnAlignment makes the splitter resize its own column
                // and the one to its right.
                gridSplitter.ResizeBehavior = GridResizeBehavior.BasedOnAlignment;
                gridSplitter.Width = 3;
                gridSplitter.Background = Brushes.Gray;
                gridSplitter.DragIncrement = 0.5;
                gridSplitter.DragStarted += new DragStartedEventHandler(gridSplitter_DragStarted);
                gridSplitter.DragDelta += new DragDeltaEventHandler(gridSplitter_DragDelta);
                gridSplitter.IsTabStop = false;
                gridSplitters.Add(gridSplitter);

                // A splitter is created for every column, but only those before the last are
                // placed in the grid. The last column has no right edge to drag.
                if (iColumn < (int)integerUpCellCount.Value - 1)
                {
                    gridCellCountPreview.Children.Add(gridSplitter);
                }

                // Columndefinition hinzufügen
                ColumnDefinition col = new ColumnDefinition();                
                col.Width = new GridLength(dColumnWidth, GridUnitType.Star);
                // Keeps a column at least as wide as a splitter.
                col.MinWidth = 3;

                gridCellCountPreview.ColumnDefinitions.Add(col);
                columns.Add(col);
            }

            // Gives the labels their mm text immediately instead of waiting for the next layout
            // pass.
            gridCellCountPreviewUpdated();
        }

        void gridSplitter_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Starting a drag drops any column selection and resets every label to black, so the
            // width box hides on the next layout pass.
            selectedLabelIndex = -1;
            UpdateLabelsColor();            
        }

        void gridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (selectedLabelIndex >= 0 && selectedLabelIndex < gridCellCountPreview.ColumnDefinitions.Count)
            {
                // Reads the selected column's width back into the box, rounded to 0.1 mm.
                ColumnDefinition def = gridCellCountPreview.ColumnDefinitions[selectedLabelIndex];

                
                double dWidthMM = System.Math.Round(def.Width.Value * GetProportionGridPixelMM(), 1);
                doubleUpDownCellWidth.Value = dWidthMM;                            
            }            
        }

        private double GetProportionGridPixelMM()
        {
            // Millimetres per preview pixel: the cell width divided by the rendered grid width.
            // For example, 50 mm over 400 pixels gives 0.125, so a column of weight 100 is 12.5
            // mm. Before layout, ActualWidth is 0 and the ratio is infinite, or NaN if the cell
            // width is also 0.
            return dStartCellWidthMM / gridCellCountPreview.ActualWidth;
        }

        private void integerUpCellCount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // An emptied field keeps the preview of the last count
            if (integerUpCellCount.Value != null) ShowAllColumns();
        }

        /// <summary>
        /// Replaces stripCell in stripCells by one clone per preview column, with widths converted
        /// from preview proportions to micrometres. It needs SetStripCell and a laid-out preview
        /// first.
        /// </summary>
        public void SplitCell()
        {
            int iPreviewGridWidth = (int)gridCellCountPreview.Width;

            int iOrigCellWidth = 0;
            int.TryParse(stripCell.Width, out iOrigCellWidth);
            
            // The original is removed first so that the clones can take its place at iPosition.
            // This relies on iPosition being the original's index.
            stripCells.StripCell_List.Remove(stripCell);
            string sLeftOffset = stripCell.LeftOffset;
            string sRightOffset = stripCell.RightOffset;
            // Offsets are cleared on the original before cloning, so inner cells get none. Only
            // the outermost clones get the saved left and right offsets back.
            stripCell.LeftOffset = "0";
            stripCell.RightOffset = "0";

            // Columns are walked from last to first, and each clone is inserted at the same
            // iPosition, pushing earlier inserts right. For columns C0, C1, C2, inserting C2, then
            // C1, then C0 leaves C0, C1, C2 in order.
            for (int iColumn = gridCellCountPreview.ColumnDefinitions.Count - 1; iColumn >= 0; iColumn--)
            {
                // Micrometres = star value × mm per pixel × 1000, rounded. For example, 100 ×
                // 0.125 × 1000 = 12500. Each column is rounded separately, so the sum can differ
                // slightly from the original width.
                int iCellWidth = (int)System.Math.Round((gridCellCountPreview.ColumnDefinitions[iColumn].Width.Value * GetProportionGridPixelMM())*1000.0);
                
                StripCell newStripCell = stripCell.Clone();

                if (newStripCell.content != null)
                {
                    if (newStripCell.content.Bitmap_Content != null)
                    {
                        // A bitmap in the cell is refitted to the new cell width and the row
                        // height in pixels, then stored back as bytes. Both images are disposed
                        // afterwards.
                        System.Drawing.Image img = Helpfunctions.byteArrayToImage(newStripCell.content.Bitmap_Content.bits.bitmapByteArray);
                        float fWidth = Helpfunctions.SizeValueToPixelValue(iCellWidth);
                        int iRowHeight;
                        int.TryParse(stripRow.Height, out iRowHeight);
                        float fHeight = Helpfunctions.SizeValueToPixelValue(iRowHeight);
                        System.Drawing.Image imgEdit = Helpfunctions.FormatImage(img, fWidth, fHeight);
                        newStripCell.content.Bitmap_Content.bits.bitmapByteArray = Helpfunctions.imageToByteArray(imgEdit);                                                    
                        img.Dispose();
                        imgEdit.Dispose();
                    }
                }                

                newStripCell.Width = iCellWidth.ToString();

                if (iColumn == gridCellCountPreview.ColumnDefinitions.Count - 1)
                {
                    newStripCell.RightOffset = sRightOffset;
                }

                if (iColumn == 0)
                {
                    newStripCell.LeftOffset = sLeftOffset;
                }

                stripCells.StripCell_List.Insert(iPosition, newStripCell);
            }

            // Cleared once the original is gone, so SplitCell works once per SetStripCell. A
            // further split needs a new SetStripCell.
            stripCell = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both steps read gridDesktop's ActualWidth or ActualHeight, which are only known
            // after loading, so setup runs here and not in the constructor.
            ShowStripCell();
            ShowAllColumns();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {            
            // Setting DialogResult closes a window opened with ShowDialog. The split itself is
            // left to SplitCell.
            DialogResult = true;
        }

        // Wird von LayoutUpdated aufgerufen, um anzupassen wie die Spaltenbreite in mm angezeigt wird        
        private void gridCellCountPreviewUpdated()
        {
            // With no selection, the width box hides and OK can take focus. With a selection, OK
            // leaves focus and the tab order, so Tab stays in the width box, where KeyUp uses it
            // to step through columns.
            if (selectedLabelIndex == -1)
            {
                doubleUpDownCellWidth.Visibility = Visibility.Hidden;
                buttonOK.Focusable = true;
                buttonOK.IsTabStop = true;
            }
            else
            {
                doubleUpDownCellWidth.Visibility = Visibility.Visible;
                buttonOK.Focusable = false;
                buttonOK.IsTabStop = false;
            }

                int iIndex = 0;
                foreach (ColumnDefinition col in gridCellCountPreview.ColumnDefinitions)
                {
                    Label label = labels[iIndex];
                    // Narrow columns get rotated text so the mm caption fits. For example, width
                    // 45 is rotated at size 11 and width 30 at size 9, while 60 stays horizontal.
                    if (col.Width.Value < 57)
                    {
                        // Vertikale Schrift Label
                        label.LayoutTransform = new RotateTransform(90.0);
                        if (col.Width.Value < 40) label.FontSize = 9;
                        else label.FontSize = 11;
                    }
                    else
                    {
                        label.LayoutTransform = new RotateTransform(0.0);
                        label.FontSize = 11;
                    }

                    double dWidthMM = System.Math.Round(col.Width.Value * GetProportionGridPixelMM(), 1);
                    // NaN or 0, as when the cell width parsed to 0, leaves the label's previous
                    // text in place.
                    if (!(double.IsNaN(dWidthMM) || dWidthMM == 0.0))
                    {
                        label.Content = dWidthMM.ToString("0.0")+" mm";
                    }
                    iIndex++;
                }
        }

        /// <summary>
        /// Runs after every layout pass, so the mm captions follow splitter drags live.
        /// </summary>
        private void gridCellCountPreview_LayoutUpdated(object sender, EventArgs e)
        {
            gridCellCountPreviewUpdated();
        }

        /// <summary>
        /// Marks the selected label bold and green, loads its column width into the box and focuses
        /// the box. All other labels go black and normal. With -1, it only resets them.
        /// </summary>
        private void UpdateLabelsColor()
        {
            int iIndex = 0;

            foreach (Label label in labels)
            {
                if (iIndex == selectedLabelIndex)
                {
                    label.Foreground = Brushes.Green;
                    label.FontWeight = System.Windows.FontWeights.Bold;
                    selectedLabelIndex = iIndex;
                    ColumnDefinition def = gridCellCountPreview.ColumnDefinitions[iIndex];
                    
                    double dWidthMM = System.Math.Round(def.Width.Value * GetProportionGridPixelMM(), 1);
                    doubleUpDownCellWidth.Value = dWidthMM;

                    doubleUpDownCellWidth.Focus();
                }
                else
                {
                    label.Foreground = Brushes.Black;
                    label.FontWeight = System.Windows.FontWeights.Normal;
                }
                iIndex++;
            }
        }

        private void label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Finds the clicked label's index by reference in labels.
            int iLabelIndex = 0;

            foreach (Label label in labels)
            {
                if (((Label)sender) == label)
                {
                    selectedLabelIndex = iLabelIndex;
                    break;
                }
                iLabelIndex++;
            }
            
            UpdateLabelsColor();
            gridCellCountPreviewUpdated();
                        
            doubleUpDownCellWidth.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
            // Marked handled so the click does not also reach handlers further up the tree.
            e.Handled = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gridDesktop_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the empty desktop clears the selection. The width box then hides on the
            // next layout update.
            selectedLabelIndex = -1;

            foreach (Label label in labels)
            {
                label.FontWeight = System.Windows.FontWeights.Normal;
                label.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Applies the typed mm width to the selected column and gives the difference to its right
        /// neighbour, or to its left one for the last column, so the total stays the same. For
        /// example, at 0.125 mm per pixel with columns 100 and 100, typing 15 gives 120 and 100 +
        /// (100 - 120) = 80. If either result would be 0 or less, neither width changes.
        /// </summary>
        private void ApplyWidthValue()
        {
            if (doubleUpDownCellWidth.Visibility == Visibility.Visible)
            {
                if (doubleUpDownCellWidth.Value != null && selectedLabelIndex >= 0)
                {
                    doubleUpDownCellWidth.Value = System.Math.Round(doubleUpDownCellWidth.Value.Value, 1);

                    // The definitions are taken off the grid while the two widths change, then put
                    // back in their original order from columns.
                    gridCellCountPreview.ColumnDefinitions.Clear();

                    ColumnDefinition FocusedColumn, NextColumn;

                    // The last column has no right neighbour, so it trades width with the one on
                    // its left.
                    if (selectedLabelIndex < columns.Count - 1)
                    {
                        FocusedColumn = columns[selectedLabelIndex];
                        NextColumn = columns[selectedLabelIndex + 1];
                    }
                    else
                    {
                        FocusedColumn = columns[selectedLabelIndex];
                        NextColumn = columns[selectedLabelIndex - 1];
                    }

                    double dOld1 = FocusedColumn.Width.Value;
                    double dOld2 = NextColumn.Width.Value;

                    double dNew1 = doubleUpDownCellWidth.Value.Value / GetProportionGridPixelMM();
                    double dNew2 = dOld2 + (dOld1 - dNew1);

                    if (dNew1 > 0 && dNew2 > 0)
                    {
                        FocusedColumn.Width = new GridLength(dNew1, GridUnitType.Star);
                        NextColumn.Width = new GridLength(dNew2, GridUnitType.Star);
                    }

                    foreach (ColumnDefinition col in columns)
                    {
                        gridCellCountPreview.ColumnDefinitions.Add(col);
                    }                    
                }
            }
        }

        private void doubleUpDownCellWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ApplyWidthValue();            
        }

        private void doubleUpDownCellWidth_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab applies the typed width and moves the selection to the next column, wrapping
            // from the last to the first, while focus stays in the box.
            if (e.Key == Key.Tab)
            {
                ApplyWidthValue();
                selectedLabelIndex++;
                if (selectedLabelIndex >= columns.Count) selectedLabelIndex = 0;
                UpdateLabelsColor();
                
                doubleUpDownCellWidth.Focus();
                LabelDesigner.Helpfunctions.Refresh(doubleUpDownCellWidth);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                UpdateLabelsColor();
                selectedLabelIndex = -1;
                UpdateLabelsColor();
                e.Handled = true;
            }
        }

        private void integerUpCellCount_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus entering the count box is passed on to the width box.
            doubleUpDownCellWidth.Focus();
        }
    }
}
