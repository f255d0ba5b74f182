/*
 * Shows and edits a label strip inside this WPF user control, drawing it onto gridDesktop. Label
 * dimensions come from a LabelDefinition or from the dimension spinners. They are turned into
 * LabelStrip XML built on an embedded empty template, and SetLabelStrip then draws that XML. Cells
 * report their selection through CellSelected, and the edit buttons act on that selected cell.
 * Once the final-adjustment panel is shown, UpdateLabelStrip redraws the strip and records an XML
 * snapshot for undo, and Undo and Redo hand snapshots back through mainWindow. SaveRALLEZA writes
 * the strip XML either through a save dialog or to the main window's save path, and in that second
 * case it then shuts the application down.
 */
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;
using ralleza;
using LabelDesigner.classes;

namespace LabelDesigner
{
    /// <summary>
    /// Interaction logic for LabelStripView.xaml
    /// </summary>
    public partial class LabelStripView : UserControl
    {
        /// <summary>
        /// The strip being shown. It stays null until SetLabelStrip runs, so most methods do
        /// nothing until a strip has been set.
        /// </summary>
        private LabelStrip labelStrip;
        /// <summary>
        /// Assigned from outside. SaveRALLEZA (when App.bDirectStart is false), Undo and Redo read
        /// it, so it must be set before any of them runs.
        /// </summary>
        public MainWindow mainWindow;
        /// <summary>
        /// Copied from the LabelDefinition in SetLabelDimensions. When true,
        /// LabelDefinitionToLabelStrip also writes the spinner values into the CL_ settings.
        /// </summary>
        private bool bCustomLabel;
        /// <summary>
        /// Its FilePath decides whether LabelDefinitionToLabelStrip loads a file or builds a strip
        /// from the spinners. It is also the source of the first-row and last-row distances that
        /// the spinners do not hold.
        /// </summary>
        private LabelDefinition currentLabelDefinition;
        /// <summary>
        /// Set by CellSelected and cleared by UnselectAllCells. The Delete key and all edit buttons
        /// act on this cell and ignore input while it is null.
        /// </summary>
        private CellView selectedCellView;

        // For Storing the file name for label selected in label template dialog
        public string LabelName = ""; // Used in SaveRALLEZA

        /// <summary>
        /// A single dialog is reused, so the Title set in Translate and the folder and filter set
        /// in SaveRALLEZA carry over between saves.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog savefile = new System.Windows.Forms.SaveFileDialog();
        private UndoManagerLabelStrip undoManagerLabelStrip = new UndoManagerLabelStrip();
        /// <summary>
        /// Gates UndoManagerLabelStripSaveState. The constructor's EnableFinalAdjustment(false)
        /// turns it off, and only EnableFinalAdjustment(true) turns it back on.
        /// </summary>
        private bool bSaveStateActive = true;

        /// <summary>
        /// Assigns the image sets of the five edit buttons and starts with the row-count and
        /// final-adjustment panels collapsed. Collapsing the final-adjustment panel also switches
        /// undo snapshots off until it is shown.
        /// </summary>
        public LabelStripView()
        {
            InitializeComponent();
            imageButtonQRCode.SetImages("insertQR.png", "insertQR_Enter.png", "insertQR_Down.png");
            imageButtonLoadImage.SetImages("insertImage.png", "insertImage_Enter.png", "insertImage_Down.png");
            imageButtonSplitCell.SetImages("split_horizontal.png", "split_horizontal_Enter.png", "split_horizontal_Down.png");
            imageButtonSplitRow.SetImages("split_vertical.png", "split_vertical_Enter.png", "split_vertical_Down.png");
            imageButtonBarCode.SetImages("insertBarCode.png", "insertBarCode_Enter.png", "insertBarCode_Down.png");
            EnableNumberOfRows(false);
            EnableFinalAdjustment(false);
            Translate();
        }

        /// <summary>
        /// Sets the captions from the localization table for App.sLanguage. It can be called again
        /// after a language change, since it only overwrites content.
        /// </summary>
        public void Translate()
        {
            labelRowNumber.Content = Localization.getString("NUMBER_OF_ROWS", App.sLanguage);
            labelLabelsInRow.Content = Localization.getString("NUMBER_OF_LABELS_IN_ROW", App.sLanguage);
            labelDistanceLeft.Content = Localization.getString("LEFT", App.sLanguage);
            labelHeight.Content = Localization.getString("HEIGHT", App.sLanguage);
            labelLabelWidth.Content = Localization.getString("WIDTH", App.sLanguage);
            labelDistanceBottom.Content = Localization.getString("DISTANCE_BOTTOM", App.sLanguage);
            labelDistanceBetweenLabels.Content = Localization.getString("DISTANCE_BETWEEN", App.sLanguage);
            labelDistanceRight.Content = Localization.getString("RIGHT", App.sLanguage);
            labelDimensionUnit.Content = Localization.getString("DIMENSIONS_UNIT", App.sLanguage);
            labelEdit.Content = Localization.getString("EDIT", App.sLanguage);
            labelHintText.Content = Localization.getString("HINT_TEXT1", App.sLanguage);
            // The save dialog's title is localized here as well, which is why savefile is created
            // as a field rather than inside SaveRALLEZA.
            savefile.Title = Localization.getString("SAVE_AS", App.sLanguage);
        }

        /// <summary>
        /// Shows or hides the row-count panel. Grid row0 is set to the panel's Height or to 0, so
        /// the space is freed as well as the panel hidden.
        /// </summary>
        public void EnableNumberOfRows(bool visible)
        {
            if (visible == true)
            {
                this.gridNumberOfRows.Visibility = Visibility.Visible;
                this.row0.Height = new GridLength(gridNumberOfRows.Height);
            }
            else
            {
                row0.Height = new GridLength(0);
                this.gridNumberOfRows.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pattern as EnableNumberOfRows, applied to gridTop and row1.
        /// </summary>
        public void EnableTopView(bool visible)
        {
            if (visible == true)
            {
                this.gridTop.Visibility = Visibility.Visible;
                this.row1.Height = new GridLength(gridTop.Height);
            }
            else
            {
                row1.Height = new GridLength(0);
                this.gridTop.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Besides showing or hiding the final-adjustment panel, this is the only switch for undo
        /// snapshots. Showing the panel hides the top view and enables snapshots, and hiding it
        /// disables them.
        /// </summary>
        public void EnableFinalAdjustment(bool visible)
        {
            if (visible == true)
            {
                this.gridFinalAdjustment.Visibility = Visibility.Visible;
                this.row2.Height = new GridLength(gridFinalAdjustment.Height);
                EnableTopView(false);
                bSaveStateActive = true;
            }
            else
            {
                row2.Height = new GridLength(0);
                this.gridFinalAdjustment.Visibility = Visibility.Collapsed;
                bSaveStateActive = false;
            }
        }

        /// <summary>
        /// Empties the undo history and greys out both buttons through CheckUndoRedoState.
        /// </summary>
        public void ClearUndoRedo()
        {
            undoManagerLabelStrip.Clear();
            CheckUndoRedoState();
        }

        // Called from MainWindow.FileOpen
        public void LoadLabelStripFromRALLEZA(string filePath)
        {
            // A missing file is ignored without any message, while load or parse errors are shown
            // in a message box with the full exception text.
            try
            {
                if (File.Exists(filePath) == true)
                {
                    XElement ralleza = XElement.Load(filePath);
                    LoadLabelStripFromRALLEZA(ralleza);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        // Called from LoadLabelStripFromRALLEZA method above
        private void LoadLabelStripFromRALLEZA(XElement ralleza)
        {
            try
            {
                // Only an XML root named LabelStrip is accepted, and any other root is ignored
                // without a message.
                if (ralleza.Name.ToString() == "LabelStrip")
                {
                    SetLabelStrip(new LabelStrip(ralleza));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Parses the embedded empty template into a LabelStrip. Returns null if parsing fails or
        /// the root is not LabelStrip.
        /// </summary>
        private LabelStrip GetEmptyLabelStrip()
        {
            try
            {
                byte[] data = Properties.Resources.Template_empty;
                XElement xelement = XElement.Parse(Helpfunctions.ByteArrayToString(data));

                if (xelement.Name.ToString() == "LabelStrip")
                {
                    return new LabelStrip(xelement);
                }
            }
            catch
            {
            }
            // Reached both on a swallowed exception and on a wrong root name, so callers cannot
            // tell the two apart.
            return null;
        }

        // Called from LabelDefinitionToLabelStrip
        private XElement GetEmptyLabelStripXElement()
        {
            // Unlike GetEmptyLabelStrip, this never returns null. On failure it falls back to a
            // bare LabelStrip element, so LabelDefinitionToLabelStrip can always append its
            // blocks.
            try
            {
                byte[] data = Properties.Resources.Template_empty;
                XElement xelement = XElement.Parse(Helpfunctions.ByteArrayToString(data));

                if (xelement.Name.ToString() == "LabelStrip")
                {
                    return xelement;
                }
            }
            catch
            {
            }
            return new XElement("LabelStrip");
        }

        // Called from MainWindow.LoadRALLEZA, LoadLabelStripFromRALLEZA and LabelDefinitionToLabelStrip
        public void SetLabelStrip(LabelStrip strip)
        {
            // Sets Zoom factor to same value as for old label strip

            if (labelStrip != null)
            {
                // Keeps the user's zoom when one strip replaces another, for example after undo or
                // a dimension change. The first strip keeps whatever zoomFactor it was built with.
                strip.zoomFactor = labelStrip.zoomFactor;
            }

            labelStrip = strip;
            // The strip holds a back reference to this view, and cells reach CellSelected and
            // RefreshEditButtons through it.
            labelStrip.parent_view = this;
            if (labelStrip != null)
            {
                labelStrip.ShowLabelStrip(gridDesktop);
            }
        }

        /// <summary>
        /// Redraws, updates the strip, then records an undo snapshot. The snapshot is taken only
        /// while bSaveStateActive is true.
        /// </summary>
        public void UpdateLabelStrip()
        {
            if (labelStrip != null)
            {
                labelStrip.ShowLabelStrip(gridDesktop);
                labelStrip.Update();
                UndoManagerLabelStripSaveState();
            }
        }

        /// <summary>
        /// Redraws on resize. The zoom factor is not recalculated here.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (labelStrip != null)
            {
                labelStrip.ShowLabelStrip(gridDesktop);
            }
        }

        /// <summary>
        /// Wheel up (positive Delta) zooms in and wheel down zooms out. Marking the event handled
        /// keeps the ScrollViewer from scrolling as well. With no strip the event is left alone, so
        /// the wheel scrolls normally.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (labelStrip != null)
            {
                if (e.Delta > 0)
                {
                    labelStrip.zoomIn();
                }
                else
                {
                    labelStrip.zoomOut();
                }
                e.Handled = true;
            }
        }

        // Called from MainWindow.WindowLabelTemplated
        public void SetLabelDimensions(LabelDefinition labelDefinition)
        {
            // Stored first, because LabelDefinitionToLabelStrip reads FilePath and the row
            // distances from it.
            currentLabelDefinition = labelDefinition;

            bCustomLabel = labelDefinition.CustomLabel;
            LabelName = labelDefinition.Name;
            // Each spinner is null-checked before its value is set, and a missing control just
            // skips that value.
            if (doubleUpDownWidth != null)
            {
                doubleUpDownWidth.Value = labelDefinition.LabelWidth;
            }
            if (doubleUpDownHeight != null)
            {
                doubleUpDownHeight.Value = labelDefinition.LabelHeight;
            }
            if (integerUpDownRowCount != null)
            {
                integerUpDownRowCount.Value = labelDefinition.RowCount;
            }
            if (integerUpDownLabelCount != null)
            {
                integerUpDownLabelCount.Value = labelDefinition.LabelCount;
            }
            if (doubleUpDownDistanceBottom != null)
            {
                doubleUpDownDistanceBottom.Value = labelDefinition.DistanceBottom;
            }
            if (doubleUpDownDistanceTop != null)
            {
                doubleUpDownDistanceTop.Value = labelDefinition.DistanceTop;
            }
            if (doubleUpDownDistanceLeft != null)
            {
                doubleUpDownDistanceLeft.Value = labelDefinition.DistanceLeft;
            }
            if (doubleUpDownDistanceBetween != null)
            {
                doubleUpDownDistanceBetween.Value = labelDefinition.DistanceBetween;
            }
            if (doubleUpDownDistanceRight != null)
            {
                doubleUpDownDistanceRight.Value = labelDefinition.DistanceRight;
            }

            // Reset the label strip to its empty state
            LabelDefinitionToLabelStrip();

            // Unselect all cells
            UnselectAllCells();

        }

        // Called from "SetLabelDimensions"
        private void LabelDefinitionToLabelStrip()
        {
            // With no file path, a strip is built from the spinner values. Otherwise the stored
            // file is loaded and the spinners are not used to build it.
            if (currentLabelDefinition.FilePath == "" || currentLabelDefinition.FilePath == null)
            {
                // Defaults of zero remain for any spinner that is missing or has no value. For
                // example, an empty height spinner yields labelHeight 0.
                float labelWidth = 0.0f;
                float labelHeight = 0.0f;
                int rowCount = 0;
                int labelCount = 0;
                float distanceTop = 0.0f;
                float distanceBottom = 0.0f;
                float distanceBottomLastRow = 0.0f;
                float distanceLeft = 0.0f;
                float distanceBetween = 0.0f;
                float distanceRight = 0.0f;

                if (doubleUpDownWidth != null)
                {
                    if (doubleUpDownWidth.Value != null)
                    {
                        labelWidth = (float)doubleUpDownWidth.Value;
                    }
                }

                if (doubleUpDownHeight != null)
                {
                    if (doubleUpDownHeight.Value != null)
                    {
                        labelHeight = (float)doubleUpDownHeight.Value;
                    }
                }

                if (integerUpDownRowCount != null)
                {
                    if (integerUpDownRowCount.Value != null)
                    {
                        rowCount = (int)integerUpDownRowCount.Value;
                    }
                }

                if (integerUpDownLabelCount != null)
                {
                    if (integerUpDownLabelCount.Value != null)
                    {
                        labelCount = (int)integerUpDownLabelCount.Value;
                    }
                }
                if (doubleUpDownDistanceTop != null)
                {
                    if (doubleUpDownDistanceTop.Value != null)
                    {
                        distanceTop = (float)doubleUpDownDistanceTop.Value;
                    }
                }

                if (doubleUpDownDistanceBottom != null)
                {
                    if (doubleUpDownDistanceBottom.Value != null)
                    {
                        distanceBottomLastRow = (float)doubleUpDownDistanceBottom.Value;
                        distanceBottom = (float)doubleUpDownDistanceBottom.Value;
                    }
                }

                // This leaves distanceBottomLastRow equal to distanceBottom, or 0 if that spinner
                // gave no value.
                distanceBottomLastRow = distanceBottom;

                if (doubleUpDownDistanceLeft != null)
                {
                    if (doubleUpDownDistanceLeft.Value != null)
                    {
                        distanceLeft = (float)doubleUpDownDistanceLeft.Value;
                    }
                }

                if (doubleUpDownDistanceBetween != null)
                {
                    if (doubleUpDownDistanceBetween.Value != null)
                    {
                        distanceBetween = (float)doubleUpDownDistanceBetween.Value;
                    }
                }

                if (doubleUpDownDistanceRight != null)
                {
                    if (doubleUpDownDistanceRight.Value != null)
                    {
                        distanceRight = (float)doubleUpDownDistanceRight.Value;
                    }
                }

                // For a custom label, the current values become the stored defaults. The row count
                // is not among the stored values.
                if (bCustomLabel == true )
                {
                    // Store preferences in custom label
                    Properties.Settings.Default.CL_Width = labelWidth;
                    Properties.Settings.Default.CL_Height = labelHeight;
                    Properties.Settings.Default.CL_Count = labelCount;
                    Properties.Settings.Default.CL_Top = distanceTop;
                    Properties.Settings.Default.CL_Bottom = distanceBottom;
                    Properties.Settings.Default.CL_Left = distanceLeft;
                    Properties.Settings.Default.CL_Between = distanceBetween;
                    Properties.Settings.Default.CL_Right = distanceRight;
                    try
                    {
                        // A failure to save settings is swallowed, so the strip is still built
                        // when the settings file cannot be written.
                        Properties.Settings.Default.Save();
                    }
                    catch
                    {
                        // No writing permission
                    }
                }

                // Combines the spinner values with the first-row and last-row distances taken from
                // currentLabelDefinition, and the definition then produces the strip block.
                LabelDefinition def = new LabelDefinition(labelWidth, labelHeight, rowCount, labelCount, distanceTop, distanceBottom, distanceBottomLastRow, distanceLeft, distanceBetween, distanceRight, currentLabelDefinition.TopDistanceFirstRow,currentLabelDefinition.BottomDistanceLastRow, "", "", true);

                StripBlock strip_block = def.LabelDefinitionToStripBlock();
                List<StripBlock> blocks = new List<StripBlock>();
                // The container gets id "0" and the list that the block is added to on the next
                // line.
                StripBlocks stripBlocks = new StripBlocks("0", blocks);

                // Only the rows of the generated block are carried into the new StripBlock.
                blocks.Add(new StripBlock(strip_block.StripRows));

                XElement xstripBlocks = stripBlocks.GetXElement();

                XElement labelStrip = GetEmptyLabelStripXElement();

                // Stamps the current time into the first CreationTime under each MetaInfo element
                // of the template copy. Other metadata keeps the template's values.
                foreach (XElement element in labelStrip.Elements())
                {
                    if (element.Name == "MetaInfo")
                    {
                        foreach (XElement subelement in element.Elements())
                        {
                            if (subelement.Name == "CreationTime")
                            {
                                subelement.Value = Helpfunctions.GetCurrentDateTimeString();
                                break;
                            }
                        }
                    }
                }

                labelStrip.Add(xstripBlocks);
                // Replaces the current strip with a fresh one, so the view shows the template plus
                // the blocks generated from the dimensions.
                SetLabelStrip(new LabelStrip(labelStrip));
            }
            else
            {
                LoadLabelStripFromRALLEZA(currentLabelDefinition.FilePath);
            }

        }

        private void buttonUpdateTemp_Click(object sender, RoutedEventArgs e)
        {
            LabelDefinitionToLabelStrip();
        }

        // Called from MainWindow.ButtonRALLEZASave
        public void SaveRALLEZA()
        {
            // Serializes the current strip. This dereferences labelStrip, so a strip must have
            // been set before saving.
            XElement ralleza = labelStrip.GetXElement();
            if (ralleza != null)
            {
                // With App.bDirectStart set, the user picks the file. Otherwise the strip goes to
                // mainWindow.saveFileName and the application exits.
                if (App.bDirectStart == true)
                {
                    string lastSavePath = Properties.Settings.Default.savePath;

                    // Starts the dialog in the last folder used, or on the desktop if that folder
                    // no longer exists.
                    if (Directory.Exists(lastSavePath) == true)
                    {
                        savefile.InitialDirectory = lastSavePath;
                    }
                    else
                    {
                        savefile.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    }

                    // The suggested file name is LabelName with characters invalid in file names
                    // replaced by spaces.
                    savefile.FileName = PathSanitizer.SanitizeFilename(LabelName, ' ');
                    savefile.Filter = "smartScript RALLEZA (.ralleza)|*.ralleza";
                    if (savefile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        ralleza.Save(savefile.FileName);
                        // Remembers the chosen folder for the next save. A failure to write
                        // settings is ignored.
                        Properties.Settings.Default.savePath = System.IO.Path.GetDirectoryName(savefile.FileName);
                        try
                        {
                            Properties.Settings.Default.Save();
                        }
                        catch
                        {
                            // No writing permission
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Removes an existing file before saving, then exits. If delete or save
                        // throws, the catch shows the error and Shutdown is skipped, so the
                        // application stays open.
                        if (File.Exists(mainWindow.saveFileName) == true)
                        {
                            File.Delete(mainWindow.saveFileName);
                        }
                        ralleza.Save(mainWindow.saveFileName);
                        Application.Current.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        // Label Dimensions above
        //=======================

        // Called from  XAML event
        private void labelDimension_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Any dimension change rebuilds the whole strip from the spinners, redraws, then fits
            // it to the viewport.
            if (labelStrip != null)
            {
                LabelDefinitionToLabelStrip();
                Helpfunctions.Refresh(this);
                SetBestSize(true);
            }
        }

        // Called from the value changes above and below, and from MainWindow.ShowBestSize
        public void SetBestSize(bool bShowFullSize)
        {
            // Uses a margin of 26 on each side of the viewport. The full-size branch fits the
            // entire strip, taking the smaller of the width and height ratios so both fit.
            if (labelStrip == null)
            {
                return;
            }

            if (bShowFullSize == true)
            {
                // Example: a viewport of 800x600 with an original size of 1000x400 gives xratio
                // (800-52)/1000 = 0.748 and yratio (600-52)/400 = 1.37, so the zoom is 0.748 and
                // the width just fits.
                double xratio = (scrollerView.ViewportWidth - 2 * 26) / labelStrip.gridDesktopOriginalWidth;
                double yratio = (scrollerView.ViewportHeight - 2 * 26) / labelStrip.gridDesktopOriginalHeight;
                if (xratio < yratio)
                {
                    labelStrip.zoom((float)xratio);
                }
                else
                {
                    labelStrip.zoom((float)yratio);
                }
            }
            else
            {
                // Refreshes the scroller first so that ViewportWidth and row3.ActualHeight reflect
                // the current layout before the ratios are computed.
                Helpfunctions.Refresh(scrollerView);
                double xratio2 = labelStrip.gridDesktopOriginalWidth / this.row3.ActualHeight;
                double xratio = (scrollerView.ViewportWidth - 2.0d * 26.0d) / labelStrip.gridDesktopOriginalWidth;
                // Here the height ratio is taken against row3's actual height rather than the
                // strip's original height.
                double yratio = (scrollerView.ViewportHeight - 2.0d * 26.0d) / row3.ActualHeight;
                if (labelStrip != null)
                {
                    // In both branches the larger of the two ratios is applied, so this mode fills
                    // the viewport in one direction and can overflow in the other.
                    if (xratio2 <= 1.0d)
                    {
                        if (xratio > yratio)
                        {
                            labelStrip.zoom((float)xratio);
                        }
                        else
                        {
                            labelStrip.zoom((float)yratio);
                        }
                    }
                    else
                    {
                        if (xratio > yratio)
                        {
                            labelStrip.zoom((float)xratio);
                        }
                        else
                        {
                            labelStrip.zoom((float)yratio);
                        }
                    }
                }
            }
        }

        // Called from MainWindow.ZoomIn
        public void ZoomIn()
        {
            if (labelStrip != null)
            {
                labelStrip.zoomIn();
            }
        }

        // Called from MainWindow.ZoomOut
        public void ZoomOut()
        {
            if (labelStrip != null)
            {
                labelStrip.zoomOut();
            }
        }

        /// <summary>
        /// Returns null when no strip is set, unlike SaveRALLEZA, which assumes a strip exists.
        /// </summary>
        public XElement GetLabelStripXElement()
        {
            if (labelStrip != null)
            {
                return labelStrip.GetXElement();
            }
            return null;
        }

        /// <summary>
        /// Clears the cell selection in the strip, hides the edit buttons and shows the hint text.
        /// Does nothing while no strip is set.
        /// </summary>
        public void UnselectAllCells()
        {
            if (labelStrip != null)
            {
                labelStrip.UnselectAllCells();
                gridEditButtons.Visibility = Visibility.Hidden;
                labelHintText.Visibility = Visibility.Visible;
                selectedCellView = null; 
            }
        }

        // Called from "CellView"
        public void CellSelected(CellView cellView)
        {
            // Any later button or Delete key acts on this cell until UnselectAllCells runs.
            selectedCellView = cellView;
            gridEditButtons.Visibility = Visibility.Visible;
            labelHintText.Visibility = Visibility.Hidden;
        }

        // Called from CellView
        public void RefreshEditButtons()
        {
            // Each button is hidden and then shown again, with a refresh after each step, so it is
            // redrawn. The image button goes through Collapsed, while the split buttons go through
            // Hidden and keep their layout space.
            imageButtonLoadImage.Visibility = Visibility.Collapsed;
            Helpfunctions.Refresh(imageButtonLoadImage);
            imageButtonLoadImage.Visibility = Visibility.Visible;
            Helpfunctions.Refresh(imageButtonLoadImage);
            imageButtonSplitCell.Visibility = Visibility.Hidden;
            Helpfunctions.Refresh(imageButtonSplitCell);
            imageButtonSplitCell.Visibility = Visibility.Visible;
            Helpfunctions.Refresh(imageButtonSplitCell);
            imageButtonSplitRow.Visibility = Visibility.Hidden;
            Helpfunctions.Refresh(imageButtonSplitRow);
            imageButtonSplitRow.Visibility = Visibility.Visible;
            Helpfunctions.Refresh(imageButtonSplitRow);
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the image from the selected cell. UpdateLabelStrip then redraws it
            // and records an undo snapshot.
            if (e.Key == Key.Delete)
            {
                if (selectedCellView != null)
                {
                    selectedCellView.DeleteImage();
                    UpdateLabelStrip();
                }
            }

        }

        public void CheckUndoRedoState()
        {
            // Example: with 3 snapshots and index 3, undo is on and redo is off. With index 2,
            // both are on. With index 1 or less, undo is off.
            if (undoManagerLabelStrip.index <= 1)
            {
                buttonUndo.IsEnabled = false;
            }
            else
            {
                buttonUndo.IsEnabled = true;
            }

            // Redo needs at least two snapshots and an index below the snapshot count.
            if (undoManagerLabelStrip.list.Count > 1 && undoManagerLabelStrip.index < undoManagerLabelStrip.list.Count )
            {
                buttonRedo.IsEnabled = true;
            }
            else
            {
                buttonRedo.IsEnabled = false;
            }
        }

        // Called from UpdateLabelStrip after every change and from MainWindow.ShowFinalAdjustment
        public void UndoManagerLabelStripSaveState()
        {
            // Errors from serializing or adding a snapshot are swallowed, so a failed snapshot
            // never interrupts editing.
            try
            {
                if (bSaveStateActive == true && labelStrip != null)
                {
                    XElement ralleza = labelStrip.GetXElement();
                    undoManagerLabelStrip.Add(ralleza);
                    CheckUndoRedoState();
                }
            }
            catch
            {

            }
        }

        public void Undo()
        {
            try
            {
                // Shows the busy state, then hands the earlier snapshot to the main window to
                // load. A null result or an exception leaves the current strip as it is.
                UiServices.SetBusyState();
                XElement item = undoManagerLabelStrip.Undo();
                if (item != null)
                {
                    mainWindow.LoadRALLEZA(item);
                }
            }
            catch
            {
            }
            // The buttons and selection are reset even if the load failed, so the cell reference
            // never points into a strip that has been replaced.
            CheckUndoRedoState();
            UnselectAllCells();
        }

        public void Redo()
        {
            try
            {
                // Mirrors Undo, but takes the next snapshot from the manager.
                UiServices.SetBusyState();
                XElement item = undoManagerLabelStrip.Redo();
                if (item != null)
                {
                    mainWindow.LoadRALLEZA(item);
                }
            }
            catch
            {
            }

            CheckUndoRedoState();
            UnselectAllCells();
        }


        private void buttonUndo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Undo();
        }

        private void buttonRedo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Redo();
        }

        private void labelEdit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            labelEdit.Visibility = Visibility.Collapsed;
            // Clearing the overlay's background removes its fill after the edit label is
            // collapsed. In WPF, an element with a null background also stops catching mouse
            // clicks on its empty area.
            gridHideElements.Background = null;
        }

        private void integerUpDownRowCount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (labelStrip != null)
            {
                // Rebuilds the block list from its first block: the list is cleared and then
                // refilled with that one object once per row. A row count of 0 or null leaves the
                // list empty.
                if (labelStrip.Strip_Blocks.Strip_Blocks.Count > 0)
                {
                    UiServices.SetBusyState();
                    StripBlock stripBlock = labelStrip.Strip_Blocks.Strip_Blocks[0];
                    labelStrip.Strip_Blocks.Strip_Blocks.Clear();
                    for (int i = 0; i < integerUpDownRowCount.Value; i++)
                    {
                        labelStrip.Strip_Blocks.Strip_Blocks.Add(stripBlock);
                    }
                    // The redraw records an undo snapshot, and then the view is refitted to show
                    // the full strip.
                    UpdateLabelStrip();
                    Helpfunctions.Refresh(this);
                    SetBestSize(true);
                }
            }
        }

        /// <summary>
        /// Each edit button forwards to the selected cell and ignores clicks while nothing is
        /// selected.
        /// </summary>
        private void imageButtonLoadImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (selectedCellView != null)
            {
                selectedCellView.LoadImage();
            }
        }

        private void imageButtonSplitCell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (selectedCellView != null)
            {
                selectedCellView.SplitCell();
            }
        }

        private void imageButtonSplitRow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (selectedCellView != null)
            {
                selectedCellView.SplitRow();
            }
        }

        private void imageButtonQRCode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (selectedCellView != null)
            {
                selectedCellView.LoadQRCodeImage();
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // A text box keeps the focus for typing; a picture cell hands it on, so Delete reaches UserControl_KeyDown
            TextBox textBox = e.OriginalSource as TextBox;
            // Any focus that does not land on a text box is moved to gridDesktop, as is focus on a
            // text box painted with an image brush.
            if (textBox == null || textBox.Background is System.Windows.Media.ImageBrush)
            {
                gridDesktop.Focus();
            }
            Console.WriteLine("GotFocus");
        }


        private void imageButtonBarCode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (selectedCellView != null)
            {
                selectedCellView.LoadBarCodeImage();
            }
        }
    }
}
