/*
 * A Canvas that hosts a fixed set of views, sizes each one to itself and shows one view at a time.
 * Views are put in ItemsToShow before the control loads. The first Loaded adds them as children.
 * After that, ShowChild makes one view visible and enabled and hides and disables the rest.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BrabeLio.Components
{
    public class GridWithAnimation : Canvas
    {
        public List<FrameworkElement> ItemsToShow { get; set; } = new List<FrameworkElement>();

        public GridWithAnimation()
        {
            Loaded += GridWithAnimation_Loaded;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            foreach (var item in this.ItemsToShow)
            {
                // Canvas does not size its children, so each view gets the new size directly; for
                // example, resizing to 800 by 600 sets every view to 800 by 600.
                item.Width = sizeInfo.NewSize.Width;
                item.Height = sizeInfo.NewSize.Height;
            }
        }

        /// <summary>
        /// Only the first view starts visible; the others stay collapsed until ShowChild.
        /// </summary>
        private void GridWithAnimation_Loaded(object sender, RoutedEventArgs e)
        {
            // This step is skipped in the designer, and also once children exist: a second Loaded
            // would otherwise add the views again, and adding an element that already has a parent
            // throws.
            if (DesignerProperties.GetIsInDesignMode(this) || Children.Count > 0)
            {
                return;
            }
            for (int i = 0; i < this.ItemsToShow.Count; i++)
            {
                var item = this.ItemsToShow[i];
                item.Width = this.ActualWidth;
                item.Height = this.ActualHeight;
                // Index 0 stays visible; with three views, views 1 and 2 start collapsed but stay
                // enabled until ShowChild runs.
                if (i > 0)
                {
                    item.Visibility = Visibility.Collapsed;
                }
                this.Children.Add(item);
            }
        }

        public void ShowChild(FrameworkElement s)
        {
            foreach (FrameworkElement item in this.ItemsToShow)
            {
                // Views are compared by reference; if s is not in ItemsToShow, every listed view
                // is hidden.
                if (item != s)
                {
                    item.Visibility = Visibility.Collapsed;
                    item.IsEnabled = false;
                }
            }
            s.Visibility = Visibility.Visible;
            s.IsEnabled = true;
        }
    }
}
