/*
 * Builds a selectable tile from a LabelDefinition by showing its Name in the label and loading its
 * Image path into the image control. UiServices sets a wait-cursor override and schedules an
 * idle-priority timer that clears the override once the dispatcher has finished its pending work.
 */
namespace LabelDesigner
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    public partial class LabelSelection_Item : UserControl
    {
        /// <summary>
        /// Set only by the definition constructor; it stays null when the parameterless constructor
        /// is used.
        /// </summary>
        public LabelDefinition labelDefinition;
        public LabelSelection_Item()
        {
            InitializeComponent();
        }
        public LabelSelection_Item(LabelDefinition definition)
        {
            InitializeComponent();
            this.SnapsToDevicePixels = true;

            labelDefinition = definition;

            // These calls need the controls created by InitializeComponent, so they must come
            // after it.
            SetImage(labelDefinition.Image);
            SetLabel(labelDefinition.Name);


        }

        public void SetImage(string image_url)
        {
            // An absolute URI is tried first, and a relative one if that throws. If both fail, for
            // example on a null path, the error is swallowed and the image keeps its previous
            // source.
            try
            {
                Uri tempUri = new Uri(image_url, UriKind.Absolute);
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = tempUri;
                bitmap.EndInit();
                image.Source = bitmap;

            }
            catch
            {
                try
                {
                    Uri tempUri = new Uri(image_url, UriKind.Relative);
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = tempUri;
                    bitmap.EndInit();
                    image.Source = bitmap;
                }
                catch
                {
                }
            }
        }
        public void SetLabel(string labelContent)
        {
            label.Content = labelContent;
        }
    }
    #region UiServices
    public static class UiServices
    {
        static bool IsBusy;
        /// <summary>
        /// Sets the busy state as busy.
        /// </summary>
        public static void SetBusyState()
        {
            SetBusyState(true);
        }
        static void SetBusyState(bool busy)
        {

            // Only a change of state acts, so repeated calls while already busy add no extra
            // timers.
            if (busy != IsBusy)
            {
                IsBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;
                if (IsBusy)
                {
                    // A zero interval at ApplicationIdle priority makes the tick run once the
                    // dispatcher has gone idle.
                    new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
                }
            }
        }

        static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var dispatcherTimer = sender as DispatcherTimer;
            if (dispatcherTimer != null)
            {
                // Clears the cursor override and stops the timer so it ticks only once.
                SetBusyState(false);
                dispatcherTimer.Stop();
            }
        }
    }
    #endregion
}
