/*
 * The start: step 0 lists the label templates, step 1 shows the chosen label with its dimension
 * fields, step 2 the final adjustment of rows and cells with undo and redo. Open loads a .ralleza
 * file straight into step 2; Save writes the strip. Started with "wss <file>", the strip is saved to
 * that file (saveFileName) and the program ends.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using ralleza;

namespace LabelDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public string saveFileName;
        private int step = 0;

        public MainWindow()
        {
            InitializeComponent();
            string[] args = Environment.GetCommandLineArgs();
            int wss = Array.IndexOf(args, "wss");
            if (wss >= 0 && wss + 1 < args.Length)
            {
                saveFileName = args[wss + 1];
            }
            labelSelectionView.mainWindow = this;
            labelStripView.mainWindow = this;
            buttonOpen.Content = Localization.getString("OPEN", App.sLanguage);
            buttonSave.Content = Localization.getString("SAVE", App.sLanguage);
            buttonNext.Content = Localization.getString("NEXT", App.sLanguage);
        }

        // Called from LabelSelection_View when a template is selected
        public void ShowNextButton()
        {
            buttonNext.Visibility = Visibility.Visible;
        }

        // Called from LabelSelection_View on a double-click and from the Next button
        public void GoNext()
        {
            if (step == 0)
            {
                LabelDefinition definition = labelSelectionView.GetDefinition();
                if (definition != null)
                {
                    WindowLabelTemplated(definition);
                }
            }
            else if (step == 1)
            {
                ShowFinalAdjustment();
            }
        }

        private void WindowLabelTemplated(LabelDefinition definition)
        {
            step = 1;
            ShowLabelStripView();
            labelStripView.SetLabelDimensions(definition);
            ShowBestSize();
        }

        private void ShowFinalAdjustment()
        {
            step = 2;
            buttonNext.Visibility = Visibility.Hidden;
            labelStripView.EnableNumberOfRows(true);
            labelStripView.EnableFinalAdjustment(true);
            labelStripView.ClearUndoRedo();
            labelStripView.UndoManagerLabelStripSaveState();
            labelStripView.UnselectAllCells();
            ShowBestSize();
        }

        private void ShowLabelStripView()
        {
            labelSelectionView.Visibility = Visibility.Collapsed;
            labelStripView.Visibility = Visibility.Visible;
            buttonSave.IsEnabled = true;
        }

        private void ShowBestSize()
        {
            Helpfunctions.Refresh(labelStripView);
            labelStripView.SetBestSize(true);
        }

        // Called from LabelStripView.Undo and LabelStripView.Redo
        public void LoadRALLEZA(XElement ralleza)
        {
            labelStripView.SetLabelStrip(new LabelStrip(ralleza));
        }

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            GoNext();
        }

        private void FileOpen(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "RALLEZA (.ralleza)|*.ralleza";
            if (openFileDialog.ShowDialog() == true)
            {
                ShowLabelStripView();
                labelStripView.LoadLabelStripFromRALLEZA(openFileDialog.FileName);
                ShowFinalAdjustment();
            }
        }

        private void ButtonRALLEZASave(object sender, RoutedEventArgs e)
        {
            labelStripView.SaveRALLEZA();
        }

        private void ZoomIn(object sender, RoutedEventArgs e)
        {
            labelStripView.ZoomIn();
        }

        private void ZoomOut(object sender, RoutedEventArgs e)
        {
            labelStripView.ZoomOut();
        }
    }
}
