/*
 * A Canvas that holds a list of elements sized to fill it and shows one of them at a time. When it
 * first loads outside the designer, it adds every item from ItemsToShow as a child, collapses all
 * but the first, and fades the first in. ShowChild records the chosen element, raises
 * OnItemToShowChanged, and then, if that element's Canvas.Left is unset or not positive, hides and
 * disables the others and shows it. Resizes keep every item the same size as the canvas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace AccSer.Components
{
    public class GridWithAnimation : Canvas
    {
        public event EventHandler OnItemToShowChanged;

        /// <summary>
        /// Fill this before Loaded fires, because items are added to Children only during the first
        /// load.
        /// </summary>
        public List<FrameworkElement> ItemsToShow { get; set; } = new List<FrameworkElement>();
        public FrameworkElement CurrentChild;

        public GridWithAnimation()
        {
            Loaded += GridWithAnimation_Loaded;

        }

        /// <summary>
        /// Copies the new canvas size to each item. For example, a resize to 800x600 sets every
        /// item to 800x600.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            foreach (var item in this.ItemsToShow)
            {
                
                item.Width = sizeInfo.NewSize.Width;
                item.Height = sizeInfo.NewSize.Height;
            }

        }

        private void GridWithAnimation_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Items are added only when the canvas is still empty, so a later Loaded event does
            // not add them a second time.
            if (Children.Count == 0)
            {
                int i = 0;
                foreach (var item in this.ItemsToShow)
                {
                    item.Width = this.ActualWidth;
                    item.Height = this.ActualHeight;

                    if (i > 0)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    if (i == 0)
                    {
                        // The first item starts almost transparent, and Item_Loaded later animates
                        // it from this 0.1 up to 1.
                        item.Opacity = 0.1;
                    }
                    this.Children.Add(item);
                    if(i == 0)
                    {
                        item.Loaded += Item_Loaded;
                    }
                    i++;
                }
            }
        }

        public void ShowChild(FrameworkElement s)
        {
            // The event is raised before any visibility changes, so handlers see the new
            // CurrentChild while the old item is still showing.
            this.CurrentChild = s;
            OnItemToShowChanged?.Invoke(this, new EventArgs());
            // GetLeft returns NaN when Canvas.Left was never set on the element.
            var bu = GetLeft(s);

            // A positive Left skips the switch, and only CurrentChild and the event have changed.
            if (bu <= 0 || double.IsNaN(bu))
            {
                foreach (FrameworkElement item in this.ItemsToShow)
                {
                    if(item != s)
                    {
                        item.Visibility = Visibility.Collapsed;
                        item.IsEnabled = false;
                        item.Focusable = false;
                    }
                }
                s.Visibility = Visibility.Visible;
                s.IsEnabled = true;
                s.Focusable = true;
                SetLeft(s, 0);
                
            }
        }


        private void Anim_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Unsubscribes first so the fade runs only on the first item's first load.
        /// </summary>
        private void Item_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Loaded -= Item_Loaded;

            var s = sender as FrameworkElement;
            DoubleAnimation anim = new DoubleAnimation(0.1, 1, new Duration(TimeSpan.FromMilliseconds(3500)));
            s.BeginAnimation(OpacityProperty, anim);
        }



    }


}
