using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using Yahoo.SharedWPF;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Attached properties that size a TextBox to its line count, clamped between MinLines and
    /// MaxLines, with an optional short height animation.
    /// </summary>
    public class TextBoxHelper
    {
        /// <summary>
        /// Changing any of the three properties registers the TextBox for resizing; repeat changes
        /// only reuse the existing registration.
        /// </summary>
        public static readonly DependencyProperty MinLinesProperty =
            DependencyProperty.RegisterAttached("MinLines", typeof(uint), typeof(TextBoxHelper),
                new UIPropertyMetadata((uint)0, new PropertyChangedCallback((obj, args)=>{ SetupMinMaxHooks(obj); })));

        public static readonly DependencyProperty MaxLinesProperty =
            DependencyProperty.RegisterAttached("MaxLines", typeof(uint), typeof(TextBoxHelper),
                new UIPropertyMetadata((uint)0, new PropertyChangedCallback((obj, args)=>{ SetupMinMaxHooks(obj); })));

        public static readonly DependencyProperty UseMinMaxAnimationProperty =
            DependencyProperty.RegisterAttached("UseMinMaxAnimation", typeof(bool), typeof(TextBoxHelper),
                new UIPropertyMetadata(true, new PropertyChangedCallback((obj, args)=>{ SetupMinMaxHooks(obj); })));

        public static uint GetMinLines(DependencyObject obj) { return (uint)obj.GetValue(MinLinesProperty); }
        public static void SetMinLines(DependencyObject obj, uint value) { obj.SetValue(MinLinesProperty, value); }
        public static uint GetMaxLines(DependencyObject obj) { return (uint)obj.GetValue(MaxLinesProperty); }
        public static void SetMaxLines(DependencyObject obj, uint value) { obj.SetValue(MaxLinesProperty, value); }

        public static bool GetUseMinMaxAnimation(DependencyObject obj) { return (bool)obj.GetValue(UseMinMaxAnimationProperty); }
        public static void SetUseMinMaxAnimation(DependencyObject obj, bool value) { obj.SetValue(UseMinMaxAnimationProperty, value); }

        /// <summary>
        /// Created lazily on first registration; holds per-TextBox state only between registration
        /// and Unloaded.
        /// </summary>
        private static Dictionary<TextBox, TextBoxHelperData> _textBoxesForMinMax = null;

        private static void SetupMinMaxHooks(DependencyObject obj)
        {
            if (obj is TextBox)
            {
                TextBox tb = (TextBox)obj;
                if (_textBoxesForMinMax == null)
                {
                    _textBoxesForMinMax = new Dictionary<TextBox, TextBoxHelperData>();
                }

                // The guard keeps handlers from being attached twice when several of the
                // properties are set on the same box.
                if (!_textBoxesForMinMax.ContainsKey(tb))
                {
                    TextBoxHelperData data = new TextBoxHelperData();
                    data.NeedsScrollBarFix = false;
                    data.LastStoryboard = null;

                    _textBoxesForMinMax[tb] = data;

                    tb.Loaded += TbLoadedForMinMaxLines;
                    tb.TextChanged += TbTextChangedForMinMaxLines;
                    tb.Unloaded += TbUnloadedForMinMaxLines;
                }
            }
        }

        private static void TbLoadedForMinMaxLines(object sender, RoutedEventArgs e)
        {
            TextBox tb = (sender as TextBox);
            // Loaded is taken off after the first run; the box stays in the map until Unloaded,
            // which removes its entry and the other handlers until the box loads again.
            tb.Loaded -= TbLoadedForMinMaxLines;
            UpdateHeight(tb);
        }

        private static void TbReloadedForMinMaxLines(object sender, RoutedEventArgs e)
        {
            TextBox tb = (sender as TextBox);
            tb.Loaded -= TbReloadedForMinMaxLines;
            SetupMinMaxHooks(tb);
            TbLoadedForMinMaxLines(tb, e);
        }

        private static void TbUnloadedForMinMaxLines(object sender, RoutedEventArgs e)
        {
            TextBox tb = (sender as TextBox);
            tb.TextChanged -= TbTextChangedForMinMaxLines;
            tb.Unloaded -= TbUnloadedForMinMaxLines;
            if (_textBoxesForMinMax.ContainsKey(tb))
            {
                _textBoxesForMinMax.Remove(tb);
            }
            tb.Loaded += TbReloadedForMinMaxLines;
        }

        private static void TbTextChangedForMinMaxLines(object sender, TextChangedEventArgs e)
        {
            UpdateHeight(sender as TextBox);
        }

        private static void UpdateHeight(TextBox tb)
        {
            // Before load there is no template or valid LineCount to measure, so sizing waits for
            // the Loaded handler.
            if (tb == null || !tb.IsLoaded)
            {
                return;
            }

            // get the help data for the text box
            TextBoxHelperData data;
            if (_textBoxesForMinMax == null || !_textBoxesForMinMax.TryGetValue(tb, out data))
            {
                return;
            }

            ScrollViewer scrollViewer = WpfUtils.GetVisualChildOfType(tb, typeof(ScrollViewer)) as ScrollViewer;
            if (scrollViewer != null)
            {
                // An Auto scroll bar that is not showing yet is forced Hidden while resizing, so
                // it does not flash in during the height change; FinishAnimating restores Auto.
                if (!data.NeedsScrollBarFix &&
                    scrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Visible &&
                    ScrollViewer.GetVerticalScrollBarVisibility(tb) == ScrollBarVisibility.Auto)
                {
                    data.NeedsScrollBarFix = true;
                    ScrollViewer.SetVerticalScrollBarVisibility(tb, ScrollBarVisibility.Hidden);
                }
            }

            // The Measurements are accurate for the 'next' frame to be drawn (ie, even if the text is different,
            // it will still use the old measurements). We use the dispatcher to render it next time through the
            // UI thread (and allow all the hidden measurements to be changed if need be).
            //
            // This isn't strictly needed, but it does make the animated min/max much 'smoother' because we don't
            // have several attempts adjusting things correctly.

            if (!data.IsClean)
            {
                return;
            }

            // IsClean stays false until the queued pass runs, so a burst of TextChanged events
            // queues only one DoUpdateHeight.
            data.IsClean = false;
            // ContextIdle runs after layout and rendering, when LineCount reflects the new text.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ZeroArgDelegate(()=>{DoUpdateHeight(tb);}));
        }

        private static void DoUpdateHeight(TextBox tb)
        {
            // get the help data for the text box
            TextBoxHelperData data;
            // The box may have unloaded and left the map before this queued call runs.
            if (_textBoxesForMinMax == null || !_textBoxesForMinMax.TryGetValue(tb, out data))
            {
                return;
            }

            uint minLines = GetMinLines(tb);
            uint maxLines = GetMaxLines(tb);
            double height = 0.0;

            // An empty box reports fewer than one line; it is still sized as one line.
            int lineCount = tb.LineCount;
            if (lineCount < 1)
            {
                lineCount = 1;
            }

            double lineHeight = (double)tb.GetValue(TextBlock.LineHeightProperty);
            // With LineHeight unset (NaN) the height comes from the font, e.g. LineSpacing 1.2 at
            // FontSize 12 gives 14.4 per line.
            if (double.IsNaN(lineHeight))
            {
                lineHeight = tb.FontFamily.LineSpacing * tb.FontSize;
            }

            // Example with a line height of 14.4: MinLines 2 and 1 line gives 28.8; MaxLines 5 and
            // 8 lines gives 72. MaxLines left at 0 sets no maximum.
            if (lineCount < minLines)
            {
                height = minLines * lineHeight;
            }
            else if (maxLines > 0 && lineCount > maxLines)
            {
                height = maxLines * lineHeight;
            }
            else
            {
                height = lineCount * lineHeight;
            }
            // At least one line height is used.
            if (height == 0.0)
            {
                height = lineHeight;
            }
            height += tb.Padding.Top + tb.Padding.Bottom;
            // Clearing the local Height returns the box to auto height; the computed height is
            // applied to the inner element instead.
            tb.Height = double.NaN;

            // find the current height by looking for a ScrollViewer, if the parent
            // is the TextBox just use it to avoid an exception
            FrameworkElement fe = WpfUtils.GetVisualChildOfType(tb, "System.Windows.Controls.ScrollViewer") as FrameworkElement;
            if (fe == null)
            {
                fe = tb;
            }

            // if theyre different, we need to animate them to be the same
            // using the same comparison that WPF does
            // Added a small check because sometimes the heights would be off by a small fraction of a pixel
            // if a scrollbar is visible, so i check to see if the height is off by a pixel, which really only matters
            // during animation to make for a smooth transition.
            if (Math.Abs(fe.ActualHeight - height) > 0.001)
            {
                // Only differences above 0.001 px are applied, so rounding noise does not start an
                // animation.
                if (GetUseMinMaxAnimation(tb))
                {
                    Storyboard sb = new Storyboard();
                    // FillBehavior.Stop drops the animated value when it ends; FinishAnimating
                    // then sets the final height as a local value.
                    sb.FillBehavior = FillBehavior.Stop;

                    DoubleAnimation da = new DoubleAnimation();
                    sb.Children.Add(da);
                    da.Duration = new Duration(TimeSpan.FromMilliseconds(100));
                    da.FillBehavior = FillBehavior.Stop;

                    if (!double.IsInfinity(height))
                    {
                        da.To = height;
                    }
                    Storyboard.SetTargetProperty(da, new PropertyPath(TextBox.HeightProperty));

                    // With no local Height on the element, the animation starts from the rendered
                    // height instead of from NaN.
                    if (double.IsNaN(fe.Height))
                    {
                        da.From = fe.ActualHeight;
                    }

                    sb.Completed += delegate(object s2, EventArgs e2)
                    {
                        FinishAnimating(tb, data, height, fe);
                    };

                    // stop the last storyboard
                    if (data.LastStoryboard != null)
                    {
                        // A running animation is stopped first so that its Completed does not
                        // apply an outdated target height.
                        data.LastStoryboard.Stop(fe);
                        data.LastStoryboard = null;
                    }

                    // HandoffBehavior.SnapshotAndReplace is what is needed so it uses the animations current value
                    // for the next animation
                    sb.Begin(fe, HandoffBehavior.SnapshotAndReplace, true);

                    // remember for next time
                    data.LastStoryboard = sb;
                }
                else
                {
                    FinishAnimating(tb, data, height, fe);
                }
            }
            else
            {
                FinishAnimating(tb, data, height, fe);
            }

            data.IsClean = true;
        }

        /// <summary>
        /// Applies the final height and gives back the scroll bar setting hidden in UpdateHeight.
        /// </summary>
        private static void FinishAnimating(TextBox tb, TextBoxHelperData data, double height, FrameworkElement fe)
        {
            // for some reason its needed in some cases to set the value before auto,
            // otherwise it waits until the next frame to clear.
            fe.Height = height;
            // then set it to auto for the future
            tb.Height = double.NaN;
            
            if (data.NeedsScrollBarFix)
            {
                ScrollViewer.SetVerticalScrollBarVisibility(tb, ScrollBarVisibility.Auto);
                data.NeedsScrollBarFix = false;
            }

        }
    }

    /// <summary>
    /// Per-TextBox resize state; one instance lives in the helper's map for each registered box.
    /// </summary>
    internal class TextBoxHelperData
    {
        private bool _needsFix = false;
        public bool NeedsScrollBarFix
        {
            get
            {
                return _needsFix;
            }
            set
            {
                _needsFix = value;
            }
        }

        private Storyboard _lastBoard = null;
        public Storyboard LastStoryboard
        {
            get
            {
                return _lastBoard;
            }
            set
            {
                _lastBoard = value;
            }
        }

        private bool _isClean = true;
        /// <summary>
        /// True when no height update is queued for the box.
        /// </summary>
        public bool IsClean
        {
            get
            {
                return _isClean;
            }
            set
            {
                _isClean = value;
            }
        }
    }
}
