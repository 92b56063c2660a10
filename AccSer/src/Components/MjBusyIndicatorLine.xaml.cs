/*
 * A loading line that, after load, slides each Border in cnvLoading from just left of the canvas
 * to just past its right edge, over and over. With i counting borders from 1, border i starts
 * after 300*i ms, eases across in 2500 ms, then waits 2000 ms and repeats. All delays are run
 * through Future.Delay on this control's Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using AccSer.Helper;

namespace AccSer.Components
{
    /// <summary>
    /// Interaction logic for MjBusyIndicatorLine.xaml
    /// </summary>
    public partial class MjBusyIndicatorLine : UserControl
    {
        /// <summary>
        /// These three values are in milliseconds: the sweep length, the start gap between borders,
        /// and the pause between repeats.
        /// </summary>
        double duration = 2500;
        double shortdistance = 300;
        double longDistance = 2000;
        public MjBusyIndicatorLine()
        {
            InitializeComponent();
            this.Loaded += MjBusyIndicatorLine_Loaded;
        }

        private void MjBusyIndicatorLine_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Only Border children are counted, starting at 1, so the first border waits 300 ms
            // and the second waits 600 ms.
            int i = 1;
            foreach (var item in cnvLoading.Children)
            {
                if(item is Border)
                {
                    createAnimation(item as Border,i);
                    i++;
                } 
            }
        }

        private void createAnimation(Border border,int index)
        {
            // The end point comes from ActualWidth at load time, so later resizes do not move it.
            var anim = new DoubleAnimation()
            {
                From = -10,
                To = cnvLoading.ActualWidth +10,
                Duration = new Duration(TimeSpan.FromMilliseconds(duration)),
                EasingFunction = new CubicEase() { EasingMode = EasingMode.EaseInOut }
            };
            // When the sweep finishes, the same animation is scheduled again after longDistance,
            // which makes the loop run with no end.
            anim.Completed += (s, e) => {
                Future.Delay(TimeSpan.FromMilliseconds(longDistance), ()=> {
                    border.BeginAnimation(Canvas.LeftProperty, anim);
                },Dispatcher);
            };
            Future.Delay(TimeSpan.FromMilliseconds(shortdistance * index), () => {
                border.BeginAnimation(Canvas.LeftProperty, anim);
            },Dispatcher);

        }
    }
}
