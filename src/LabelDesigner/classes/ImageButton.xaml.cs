/*
 * Shows one picture as a clickable button, like UndoRedoButton: SetImages names the normal, hover
 * and pressed pictures in Images/, and the mouse swaps between them. The click itself reaches the
 * owner through the control's MouseDown event.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LabelDesigner.classes
{
    /// <summary>
    /// Interaction logic for ImageButton.xaml
    /// </summary>
    public partial class ImageButton : UserControl
    {
        private string imageNormal;
        private string imageEnter;
        private string imageDown;

        public ImageButton()
        {
            InitializeComponent();
        }

        public void SetImages(string normal, string enter, string down)
        {
            imageNormal = normal;
            imageEnter = enter;
            imageDown = down;
            ShowImage(imageNormal);
        }

        private void ShowImage(string fileName)
        {
            image.Source = new BitmapImage(new Uri("/LabelDesigner;component/Images/" + fileName, UriKind.RelativeOrAbsolute));
        }

        private void image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowImage(imageEnter);
        }

        private void image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowImage(imageNormal);
        }

        private void image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowImage(imageDown);
        }

        private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowImage(imageNormal);
        }
    }
}
