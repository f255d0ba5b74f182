/*
 * Shows one image as a clickable undo button: when enabled it has full opacity and a hand cursor,
 * and when disabled it has half opacity and an arrow cursor. While enabled, the mouse swaps the
 * image between normal, hover and pressed pictures. The control starts disabled, and every later
 * change to IsEnabled re-runs ShowEnabledState through the IsEnabledChanged handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LabelDesigner.classes
{
    /// <summary>
    /// Interaction logic for UndoRedoButton.xaml
    /// </summary>
    public partial class UndoRedoButton : UserControl
    {
        public UndoRedoButton()
        {
            InitializeComponent();
            this.IsEnabled = false;
            ShowEnabledState();                        
        }

        private void image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover and pressed pictures appear only while enabled, but leaving or releasing the
            // mouse always restores the normal picture, whatever the state.
            if (this.IsEnabled)
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/LabelDesigner;component/Images/Undo_Enter.png", UriKind.RelativeOrAbsolute));
        }

        private void image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/LabelDesigner;component/Images/Undo.png", UriKind.RelativeOrAbsolute));
        }

        private void image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.IsEnabled)
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/LabelDesigner;component/Images/Undo_Down.png", UriKind.RelativeOrAbsolute));
        }

        private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/LabelDesigner;component/Images/Undo.png", UriKind.RelativeOrAbsolute));
        }

        public void ShowEnabledState()
        {
            // The normal picture is set first so that a hover or pressed picture left from before
            // the state change does not remain.
            image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/LabelDesigner;component/Images/Undo.png", UriKind.RelativeOrAbsolute));
            if (this.IsEnabled)
            {
                image.Opacity = 1;
                image.Cursor = System.Windows.Input.Cursors.Hand;
            }
            else
            {
                image.Opacity = 0.5;
                image.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private void UserControl_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
                ShowEnabledState();
        }
    }
}
