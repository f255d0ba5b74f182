/*
 * Shows one cell of a label strip as a zoomable WPF control and keeps the cell's ralleza.StripCell
 * model in step with what the user does. Sizes, margins and font size are kept unzoomed, and
 * Update scales them for display. Clicks toggle a selection highlight and report to the owning
 * LabelStripView. Typed text is copied into the model. Menu actions split the cell or its row, or
 * replace the cell content with a picture, QR code or CODE_128 bar code scaled to the cell.
 * SetRowsElement and parent_view must be set before splitting or clicking, because those paths use
 * them without a null check.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Drawing;
using ZXing;
using ZXing.Common;
using System.Collections.Generic;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Drawing.Image;

namespace LabelDesigner
{
	public partial class CellView : UserControl
	{
        /// <summary>
        /// Whether this cell is the selected one; it decides which colour MouseLeave restores and
        /// whether a left click selects or deselects.
        /// </summary>
        private bool bSelected = false;
        /// <summary>
        /// Gray border shown whenever the cell is unselected; kept in a field so Unselect and a
        /// deselecting click restore the same brush.
        /// </summary>
        private SolidColorBrush brushBorder = new SolidColorBrush(Color.FromRgb(170, 170, 170));

		/// <summary>
		/// Model cell this view edits; text, images and splits act on it, and the splits locate it
		/// in stripRows by reference equality.
		/// </summary>
		private ralleza.StripCell stripCell = null;
		/// <summary>
		/// Row collection holding stripCell; SplitRow swaps it for the split row's parent_object.
		/// </summary>
		private ralleza.StripRows stripRows = null;

		public LabelStripView parent_view = null;

		/// <summary>
		/// Unzoomed size and margins; Update always multiplies these stored values, so zooming
		/// repeatedly does not compound.
		/// </summary>
		public float OriginalWidth;
        public float OriginalHeight;
        public float OriginalLeftOffsetPixel;
        public float OriginalTopOffsetPixel;
        public float OriginalRightOffsetPixel;
        public float OriginalBottomOffsetPixel;

        /// <summary>
        /// Unzoomed font size; FontSizeTemp holds the zoomed value only so it can be checked before
        /// use.
        /// </summary>
        public double OriginalFontSize = 12;
        private double FontSizeTemp;

		public ImageBrush brush;

		/// <summary>
		/// Starts with the gray border and empty text, then applies the localized menu captions.
		/// </summary>
		public CellView()
		{
			this.InitializeComponent();
            border.BorderBrush = brushBorder;
			textBox.Text = "";
			Translate();
		}

		/// <summary>
		/// Reads the menu captions for App.sLanguage; call again after the language changes.
		/// </summary>
		public void Translate()
		{
			textBlockSplitHorizontal.Text = Localization.getString("SPLIT_A_CELL_HORIZONTALLY", App.sLanguage);
			textBlockSplitVertical.Text = Localization.getString("SPLIT_A_ROW_VERTICALLY", App.sLanguage);
			textBlockInsertImage.Text = Localization.getString("INSERT_AN_IMAGE", App.sLanguage);
			textBlockInsertQRCode.Text = Localization.getString("INSERT_QR_CODE", App.sLanguage);
		}

		/// <summary>
		/// Example: OriginalWidth 100 at zoom 1.5 gives Width 150, and font 12 gives 18. A zero or
		/// negative font result is skipped because WPF rejects a non-positive FontSize, so the
		/// previous size stays.
		/// </summary>
		public void Update(float zoomFactor)
		{
			Width = (OriginalWidth * zoomFactor);
			Height = OriginalHeight * zoomFactor;

			Margin = new Thickness(
				OriginalLeftOffsetPixel * zoomFactor,
				OriginalTopOffsetPixel * zoomFactor,
				OriginalRightOffsetPixel * zoomFactor,
				OriginalBottomOffsetPixel * zoomFactor);

			FontSizeTemp = OriginalFontSize * zoomFactor;
			if (FontSizeTemp > 0)
			{
				textBox.FontSize = FontSizeTemp;
			}
		}

		public void SetCellElement(ralleza.StripCell cell)
		{
			stripCell = cell;
		}

		public void SetRowsElement(ralleza.StripRows rows)
		{
			stripRows = rows;
		}

		/// <summary>
		/// Only the on-screen background changes here; stripCell is not touched. The image is
		/// scaled uniformly inside the textbox without tiling.
		/// </summary>
		public void SetImageFromDIB(string bits)
		{
			brush = new ImageBrush(Helpfunctions.CreateWriteableBitmapFromDib(bits));
			brush.Stretch = Stretch.Uniform;
			brush.TileMode = TileMode.None;

			textBox.Background = brush;
		}

		public void SetImageFromDrawingImage(System.Drawing.Bitmap bmp)
		{
			brush = new ImageBrush(Helpfunctions.BitmapToWriteableBitmap(bmp));
			brush.Stretch = Stretch.Uniform;
			brush.TileMode = TileMode.None;
			textBox.Background = brush;
		}

		/// <summary>
		/// Changes only the model, not the visible brush: stripCell.content becomes bitmap content
		/// built from a copy scaled to the current zoomed Width and Height, so the parent must
		/// rebuild the strip to show it. Any exception, including a null stripCell, is swallowed.
		/// </summary>
		public void SetImageFromFile(System.Drawing.Image image)
		{
			//Scale image to cell width and height
			try
			{
				Image temp = Helpfunctions.FormatImage(image, (float)(Width), (float)Height);

				stripCell.content = new ralleza.Content(
					"Bitmap",
					"Middle",
					"Center",
					"0",
					"False",
					"0",
					new ralleza.BitmapContent(
						new ralleza.Bits(temp)),
					null);
				temp.Dispose();

			}
			catch { }
		}

        /// <summary>
        /// Hover colour is applied whether or not the cell is selected; MouseLeave picks the right
        /// colour back.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            grid.Background = new SolidColorBrush(Color.FromRgb(207, 207, 255));
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if(bSelected)
            {
                grid.Background = new SolidColorBrush(Color.FromRgb(159, 159, 255));
            }
            else
            {
                grid.Background = Brushes.White;
            }
        }

        /// <summary>
        /// Clears the selection state and colours without notifying parent_view.
        /// </summary>
        public void Unselect()
        {
            bSelected = false;
            grid.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            border.BorderBrush = brushBorder;
        }

		/// <summary>
		/// A left click toggles. On a selected cell it deselects and clears all cells. On an
		/// unselected cell it clears all cells first and only then marks itself, so that clearing
		/// cannot undo the new selection. Other buttons always select, without clearing the other
		/// cells.
		/// </summary>
		private void textBox_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
            {
                if(bSelected)
                {
                    bSelected = false;
                    // The pointer is still over the cell, so the hover colour is used rather than
                    // white.
                    grid.Background = new SolidColorBrush(Color.FromRgb(207, 207, 255));
                    border.BorderBrush = brushBorder;
                    parent_view.UnselectAllCells();
                }
                else
                {
                    parent_view.UnselectAllCells();
                    parent_view.CellSelected(this);
                    bSelected = true;
                    grid.Background = new SolidColorBrush(Color.FromRgb(159, 159, 255));
                    border.BorderBrush = new SolidColorBrush(Color.FromRgb(159, 159, 255));
                }
            }
            else
            {
                parent_view.CellSelected(this);
                bSelected = true;
                grid.Background = new SolidColorBrush(Color.FromRgb(159, 159, 255));
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(159, 159, 255));
            }
        }

		private void textBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			textBox.SelectAll();
		}

		/// <summary>
		/// Mirrors typed text into the model. With no content yet, Text content is created with a
		/// placeholder string, which the following else branch immediately overwrites with the real
		/// text. Content without Text_Content, such as bitmap content, is left untouched.
		/// </summary>
		private void textBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (stripCell != null)
			{
				if (stripCell.content == null)
				{
					stripCell.content = new ralleza.Content("Text", "Middle", "Center", "0", "False", "0", null,
						new ralleza.TextContent("textBox.Text", null, null));

					if (stripCell.content.Text_Content == null)
					{
						stripCell.content.Text_Content = new ralleza.TextContent(textBox.Text, null, null);
					}
					else
					{
						stripCell.content.Text_Content.String = textBox.Text;
					}
				}
				else if (stripCell.content.Text_Content != null)
				{
					stripCell.content.Text_Content.String = textBox.Text;
				}
			}
		}

		/// <summary>
		/// Walks every row and cell group to find the row holding this cell, then asks that row to
		/// split it. After a successful split with a parent view, it shows the busy cursor, pumps
		/// pending events, refreshes buttons, rebuilds the strip and returns at once, so the
		/// changed collections are not iterated further.
		/// </summary>
		public void SplitCell()
		{
			foreach (ralleza.StripRow row in stripRows.StripRow_List)
			{
				foreach (ralleza.StripCells cells in row.StripCells_List)
				{
					foreach (ralleza.StripCell cell in cells.StripCell_List)
					{
						if (cell == stripCell)
						{
							if (row.SplitCell(stripCell))
							{
								if (parent_view != null)
								{
									UiServices.SetBusyState();
									Helpfunctions.DoEvents();

									parent_view.RefreshEditButtons();
									parent_view.UpdateLabelStrip();
                                    parent_view.UnselectAllCells();
									return;
								}
							}
						}
					}
				}
			}
		}

		private void menuItemSplitHorizontal_Click(object sender, RoutedEventArgs e)
		{
			SplitCell();
		}

		/// <summary>
		/// The flag breaks out of all three loops after a successful split, because the split
		/// changes the collections being walked.
		/// </summary>
		public void SplitRow()
		{
			bool bResult = false;

			foreach (ralleza.StripRow row in stripRows.StripRow_List)
			{
				foreach (ralleza.StripCells cells in row.StripCells_List)
				{
					foreach (ralleza.StripCell cell in cells.StripCell_List)
					{
						if (cell == stripCell)
						{
							if (row.SplitRow())
							{
								if (parent_view != null)
								{
									UiServices.SetBusyState();
									Helpfunctions.DoEvents();

									parent_view.RefreshEditButtons();
									parent_view.UpdateLabelStrip();

									//Change the reference
									stripRows = row.parent_object;

									parent_view.UnselectAllCells();
									bResult = true;
								}
							}
						}
						if (bResult) { break; }
					}
					if (bResult) { break; }
				}
				if (bResult) { break; }
			}

			//Do this fix so new split row is not reference to the parent row
			if (bResult)
			{
				// Points every row of the new collection back at it, so later splits and searches
				// start from the right parent.
				foreach (ralleza.StripRow row in stripRows.StripRow_List)
				{
					row.parent_object = stripRows;
				}
			}
		}

		private void menuItemSplitVertical_Click(object sender, RoutedEventArgs e)
		{
			SplitRow();
		}

        /// <summary>
        /// The dialog opens in the last folder saved in settings, or the Desktop if that folder no
        /// longer exists. The chosen picture goes into the model through SetImageFromFile, and the
        /// loaded bitmap is disposed once it has been copied.
        /// </summary>
        public void LoadImage()
        {
            // Open a file dialog box to allow the user to select the new image to load
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select a picture";
            openFileDialog.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
            "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphic (*.png)|*.png";

            string sPath = LabelDesigner.Properties.Settings.Default.openPath;
            if (Directory.Exists(sPath))
            {
                openFileDialog.InitialDirectory = sPath;
            }
            else
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }


            if (openFileDialog.ShowDialog() == true)
            {
                UiServices.SetBusyState();
                parent_view.RefreshEditButtons();

                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(openFileDialog.FileName))
                {
                    SetImageFromFile(bmp);
                }

                //Save default path of user
                LabelDesigner.Properties.Settings.Default.openPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

                // A failed settings save is ignored; only the remembered folder is lost.
                try
                {
                    Properties.Settings.Default.Save();
                }
                catch
                {
                }

                // Rebuilds the strip so the newly stored picture becomes visible.
                if (parent_view != null)
                {
                    parent_view.UnselectAllCells();
                    parent_view.UpdateLabelStrip();
                }
            }
        }

        /// <summary>
        /// Drops the whole content, text included, not only an image; the view is not refreshed
        /// here.
        /// </summary>
        public void DeleteImage()
        {
            if (stripCell != null)
            {
                stripCell.content = null;
            }
        }

		private void menuItemLoadImage_Click(object sender, RoutedEventArgs e)
		{
			LoadImage();
		}

		/// <summary>
		/// The scroll viewer is made non-focusable while the dialog is open. Because errors are
		/// caught and shown rather than rethrown, focusability is restored at the end in every case
		/// except a null parent_view. Empty input does nothing.
		/// </summary>
		public void LoadQRCodeImage()
		{
			parent_view.scrollerView.Focusable = false;
			try
			{
				classes.InputURLWindow dlg = new classes.InputURLWindow();
				var result = dlg.ShowDialog();
				if (result == true)
				{
					parent_view.RefreshEditButtons();
					Helpfunctions.DoEvents();

					string strInput = dlg.textBoxInput.Text;

					if (strInput != "")
					{
						UiServices.SetBusyState();
						var writer = new MultiFormatWriter();

						// Converts each side from pixels with PixelValueToSizeValue, divides by
						// 100, rounds and halves it, then uses the smaller result so the code is
						// square. For example, 2000 and 1600 give 10 and 8, so the size is 8.
						int intSize = Math.Min(
							(int)Math.Round(Helpfunctions.PixelValueToSizeValue((float)Width) / 100) / 2,
							(int)Math.Round(Helpfunctions.PixelValueToSizeValue((float)Height) / 100) / 2);

						// A margin of 1 keeps a one-module quiet zone around the code.
						Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object> {{EncodeHintType.MARGIN, 1}};
						BitMatrix matrix = writer.encode(strInput, BarcodeFormat.QR_CODE, intSize, intSize, hints);
						BarcodeWriter barcodeWriter = new BarcodeWriter();
						// The rendered bitmap is only needed until SetImageFromFile has stored a
						// scaled copy, so it is disposed straight after.
						Bitmap imageQRCode = barcodeWriter.Write(matrix);

						SetImageFromFile(imageQRCode);
						imageQRCode.Dispose();

						if (parent_view != null)
						{
							parent_view.UnselectAllCells();
							parent_view.UpdateLabelStrip();
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			Helpfunctions.DoEvents();
			parent_view.scrollerView.Focusable = true;
		}

		private void menuItemCreateQRCode_Click(object sender, RoutedEventArgs e)
		{
			LoadQRCodeImage();
		}

		/// <summary>
		/// Same dialog, focus handling and size calculation as LoadQRCodeImage, but the input is
		/// encoded as CODE_128.
		/// </summary>
		public void LoadBarCodeImage()
		{
			parent_view.scrollerView.Focusable = false;
			try
			{
				classes.InputURLWindow dlg = new classes.InputURLWindow();
				var result = dlg.ShowDialog();
				if (result == true)
				{
					parent_view.RefreshEditButtons();
					Helpfunctions.DoEvents();

					string strInput = dlg.textBoxInput.Text;

					if (strInput != "")
					{
						UiServices.SetBusyState();
						var writer = new MultiFormatWriter();

						int intSize = Math.Min(
							(int)Math.Round(Helpfunctions.PixelValueToSizeValue((float)Width) / 100) / 2,
							(int)Math.Round(Helpfunctions.PixelValueToSizeValue((float)Height) / 100) / 2);

						Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object> {{EncodeHintType.MARGIN, 1}};
						BitMatrix matrix = writer.encode(strInput, BarcodeFormat.CODE_128, intSize, intSize, hints);
						BarcodeWriter barcodeWriter = new BarcodeWriter();
						Bitmap imageBarCode = barcodeWriter.Write(matrix);

						SetImageFromFile(imageBarCode);
						imageBarCode.Dispose();

						if (parent_view != null)
						{
							parent_view.UnselectAllCells();
							parent_view.UpdateLabelStrip();
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			Helpfunctions.DoEvents();
			parent_view.scrollerView.Focusable = true;
		}
	}
}
