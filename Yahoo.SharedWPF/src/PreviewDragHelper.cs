using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Diagnostics;

using Yahoo.Shared;

namespace Yahoo.SharedWPF {
	/// <summary>
	/// Shows a translucent, click-through, topmost window holding a picture of the dragged visual,
	/// keeps it under the mouse during a WPF drag, and can animate it back to its start when
	/// nothing accepted the drop.
	/// </summary>
	public class PreviewDragHelper : DependencyObject {
		/// <summary>
		/// The title marks the preview window so other code can recognise and skip it through
		/// IsPreviewDragHelperWindow.
		/// </summary>
		const string PREVIEW_WINDOW_NAME = "__preview_drag_helper__";

		//the visual element that we are dragging away
		private Visual _visual;
		public Visual Visual {
			get { return _visual; }
			set { _visual = value; }
		}

		//the offset in control coordinates of the control where we should
		//position the left/top of the preview window
		private Point _offset = new Point(0, 0);
		public Point Offset {
			get { return _offset; }
			set { _offset = value; }
		}


		private double _opacity = 1.0;
		public double Opacity {
			get { return _opacity; }
			set { _opacity = value; }
		}

		private Brush _backgroundBrush = Brushes.Transparent;
		public Brush BackgroundBrush {
			get { return _backgroundBrush; }
			set { _backgroundBrush = value; }
		}

		private VisualUsageMode _visualUsage = VisualUsageMode.VisualBrush;
		public VisualUsageMode VisualUsage {
			get { return _visualUsage; }
			set { _visualUsage = value; }
		}

		private bool _doSnapBack = false;
		public bool DoSnapBack {
			get { return _doSnapBack; }
			set { _doSnapBack = value; }
		}

		private Point _origPoint = new Point(0, 0);
		protected Point OriginalLocation {
			get { return _origPoint; }
			set { _origPoint = value; }
		}

		#region Event Registration
		public event EventHandler DragLocationChanged;

		#endregion

		#region Event Raisers
		protected void RaiseDragLocationChanged() {
			if (DragLocationChanged != null) {				
				DragLocationChanged(this, EventArgs.Empty);
			}
		}
		#endregion


		private Cursor _cursorOverride;
		public Cursor CursorOverride {
			get { return _cursorOverride; }
			set { _cursorOverride = value; }
		}


		private Window _window;
		protected Window Window {
			get { return _window; }
			set { _window = value; }
		}

        public static bool IsPreviewDragHelperWindow(Window w) {
            return w != null && w.Title == PREVIEW_WINDOW_NAME;
        }

		public static DragDropEffects DoDragDrop(Visual v,
			Point offset, double opacity, DependencyObject source, DataObject data, DragDropEffects allowedEffects) {

			//do the drag drop work and return the result effect
			return (new PreviewDragHelper(v, offset, opacity)).DoDragDrop(source, data, allowedEffects);
		}


		public static DragDropEffects DoDragDrop(
			DragSourceBase dragSource, Point offset, UIElement actualSource) {

			return DoDragDrop(dragSource, offset, actualSource, null);
		}

		public static DragDropEffects DoDragDrop(
			DragSourceBase dragSource, Point offset, UIElement actualSource, EventHandler dragLocationChangedHandler) {

			//do the drag drop work and return the result effect
			PreviewDragHelper helper = new PreviewDragHelper(dragSource.VisualOverride ?? dragSource.SourceElement);
			helper.CursorOverride = dragSource.CursorOverride;
			helper.DoSnapBack = dragSource.DoSnapBack;
			helper.Opacity = dragSource.Opacity;
			helper.BackgroundBrush = dragSource.BackgroundBrush;
			helper.Offset = offset;
			helper.VisualUsage = dragSource.VisualUsage;
			helper.DragLocationChanged += dragLocationChangedHandler;

			DragDropEffects effect = helper.DoDragDrop(dragSource.SourceElement, dragSource.GetDataObject(actualSource, helper.Offset), dragSource.AllowedEffects);			

			// The handler is detached so the caller is not kept alive through this helper.
			helper.DragLocationChanged -= dragLocationChangedHandler;
			helper = null;

			return effect;
		}

		/// <param name="v"> the visual you are dragging, can be null only if you set the VisualUsage=None</param>
		public PreviewDragHelper(Visual v) {
			this.Visual = v;
		}
		public PreviewDragHelper(Visual v, Point offset) : this(v) {
			this.Offset = offset;
		}
		public PreviewDragHelper(Visual v, Point offset, double opacity) : this(v, offset) {
			this.Opacity = opacity;
		}
		public PreviewDragHelper(Visual v, Point offset, double opacity, VisualUsageMode mode)
			: this(v, offset, opacity) {
			this.VisualUsage = mode;
		}

		/// <summary>
		/// Actual drag/drop function
		/// </summary>
		public DragDropEffects DoDragDrop(DependencyObject source, DataObject data, DragDropEffects allowedEffects) {

			//see if the user has given us anything to work with
			if ((Visual == null && VisualUsage != VisualUsageMode.None) || source == null || data == null) {
				//abort, no reason to do the drag/drop because there's no data
				Trace.WriteLine("abort drag drop because visual is null or source is null or data is null");
				return DragDropEffects.None;
			}

			//make a window to host our visual
			CreateAndShowWindow();

			//do the drag/drop work
			DragDropEffects resultEffect = DragDropEffects.None;

			//hook up the mouse loss event so we can cleanup the proper WPF way
			DragDrop.AddPreviewQueryContinueDragHandler(source, QueryContinueDrag);
            DragDrop.AddGiveFeedbackHandler(source, GiveFeedback);

            try {
				// Exceptions from DragDrop.DoDragDrop are swallowed, so resultEffect stays None
				// and snap-back or cleanup still runs.
				resultEffect = DragDrop.DoDragDrop(source, data, allowedEffects);

			} catch (System.Exception) {
				//who cares...  just igonre it, seems to be a common exception though, scrollbar on the right is just one example

			}

            // Handlers are removed right after the drag returns, so a later drag from the same
            // source does not call this helper.
            DragDrop.RemoveGiveFeedbackHandler(source, GiveFeedback);
            DragDrop.RemovePreviewQueryContinueDragHandler(source, QueryContinueDrag);

			//cleanup
			if (VisualUsage != VisualUsageMode.None &&
				DoSnapBack &&
				resultEffect == DragDropEffects.None) {
				//we didn't drop this data into a valid area on any target app we know of

				ExecuteSnapBack();
			} else {
				//normal cleanup...  
				CleanUp(resultEffect != DragDropEffects.None);
			}

			return resultEffect;
		}

		/// <summary>
		/// make semi transparent window that will host our visual
		/// </summary>
		private void CreateAndShowWindow() {
			if (VisualUsage == VisualUsageMode.None) {
				//client is not using our visual helper at all
				return;
			}

			Window = new Window();
			// Setting the marker title here is what IsPreviewDragHelperWindow relies on.
			Window.Title = PREVIEW_WINDOW_NAME;
			Window.WindowStyle = WindowStyle.None;
			// AllowsTransparency must be set before Show, and it needs WindowStyle.None, so the
			// order of these lines matters.
			Window.AllowsTransparency = true;
			Window.AllowDrop = false;
			Window.Background = this.BackgroundBrush;
			// Hit testing is off so the preview never becomes the drop target under the cursor;
			// Window_SourceInitialized also makes it transparent to native mouse input.
			Window.IsHitTestVisible = false;
			Window.SizeToContent = SizeToContent.WidthAndHeight;
			Window.Topmost = true;
			Window.ShowInTaskbar = false;

			// The handler is hooked before Show, because SourceInitialized is raised while the
			// window is first shown and the native handle only exists from then on.
			Window.SourceInitialized += new EventHandler(Window_SourceInitialized);

			//make sure it's the right size...
			Rect r = VisualTreeHelper.GetDescendantBounds(Visual);
			if (r.IsEmpty) {
				//using FrameworkElement allows us to set a Width/Height attribute on the guy we are dragging
				FrameworkElement f = Visual as FrameworkElement;
				if (f != null) {
					r = new Rect(new Size(f.ActualWidth, f.ActualHeight));
					if (r.Width == 0 || r.Height == 0) {
                        // Width and Height are NaN when unset, and a NaN size would break the
                        // Rectangle and the bitmap below.
                        if (!double.IsNaN(f.Width) && !double.IsNaN(f.Height)) {
						    r = new Rect(new Size(f.Width, f.Height));
                        }
						//if we STILL don't have a rect then just give ourself a reasonable size...
                        if (r.Width == 0 || r.Height == 0) {
							r = new Rect(new Size(64, 64));
						}
					}
				}
			}

			// The opacity comes from a white mask brush, which fades the whole window, background
			// included, by Opacity.
			SolidColorBrush maskBrush = new SolidColorBrush(Colors.White);
			maskBrush.Opacity = this.Opacity;

            Window.OpacityMask = maskBrush;

            
            //we can either use a shape with the visual brush, or take a snapshot of the visual
            //and use that.

			//if you want a live view of the thing that you're dragging....
			Rectangle rect = new Rectangle();
			rect.Width = r.Width;
			rect.Height = r.Height;
			// A VisualBrush gives a live view that follows changes in the source, while the other
			// branch freezes a snapshot taken now.
			if (VisualUsage == VisualUsageMode.VisualBrush) {
				VisualBrush brush = new VisualBrush(Visual);
				brush.AutoLayoutContent = true;
				rect.Fill = brush;				

			} else {
				RenderTargetBitmap renderedVisual = new RenderTargetBitmap(
					(int) Math.Ceiling(rect.Width), (int) Math.Ceiling(rect.Height), 96, 96, PixelFormats.Pbgra32);
							
				DrawingVisual dv = new DrawingVisual();
				using (DrawingContext ctx = dv.RenderOpen()) {
					VisualBrush vb = new VisualBrush(Visual);
					ctx.DrawRectangle(vb, null, r);
				}
				renderedVisual.Render(dv);
				rect.Fill = new ImageBrush(renderedVisual);
			}

			rect.IsHitTestVisible = false;
			Window.Content = rect;

			// The window is placed before the start is recorded, so OriginalLocation is the spot
			// where snap-back ends.
			UpdateLocation();
			OriginalLocation = new Point(Window.Left, Window.Top);

			Window.Show();
		}
        
		/// <summary>
		/// second part of window creation: set the native Win32 transparent extended
		/// window style so that mouse input passes through the overlay window.
		/// </summary>
		private void Window_SourceInitialized(object sender, EventArgs e) {
			PresentationSource ps = PresentationSource.FromVisual(this.Window);
			// The cast to HwndSource holds because a WPF Window is always hosted in an HwndSource.
			IntPtr hWnd = ((HwndSource)ps).Handle;
			int exStyle = Win32.GetWindowLong(hWnd, Win32.GWL_EXSTYLE);
			// The existing extended style is kept and WS_EX_TRANSPARENT is added with OR, so mouse
			// input falls through to the windows below.
			Win32.SetWindowLong(hWnd, Win32.GWL_EXSTYLE, exStyle | Win32.WS_EX_TRANSPARENT);
		}

		/// <summary>
		/// "snap back" the visual to the original location while fading away
		/// </summary>
		private void ExecuteSnapBack() {
			// In 200 ms the window slides back to where the drag began, and CleanUp runs when it
			// finishes.
			Duration duration = new Duration(TimeSpan.FromMilliseconds(200));

			Storyboard sb = new Storyboard();
			sb.Children.Add(new DoubleAnimation(this.OriginalLocation.X, duration));
			Storyboard.SetTargetProperty(sb.Children[0], new PropertyPath(Window.LeftProperty));

			sb.Children.Add(new DoubleAnimation(this.OriginalLocation.Y, duration));
			Storyboard.SetTargetProperty(sb.Children[1], new PropertyPath(Window.TopProperty));

			EventHandler eh = null;
			eh = delegate(object s2, EventArgs e2) {
				// The handler removes itself first so the storyboard holds no reference to this
				// helper after it completes.
				sb.Completed -= eh;
				CleanUp(false);
			};
			sb.Completed += eh;
			// Begin targets the preview window, so Window must still be set; CleanUp clears it
			// only after completion.
			sb.Begin(Window);
		}

		/// <summary>
		/// Cleanup "special" resources used for execution of this class.
		/// </summary>
		private void CleanUp(bool bValidDrop) {
			if (Window != null) {
                //crazy menu hiding ! (thanks MS)
                if (Window.Content is Shape) {
                    (Window.Content as Shape).Fill = null;
                }
                Window.Content = null;
				Window.Close();
				Window = null;
			}
		}

		/// <summary>
		/// Evaluated by WPF while the drag continues: moves the preview window along
		/// with the mouse and raises DragLocationChanged.
		/// </summary>
		private void QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
			// This is raised over and over while the drag goes on, and it is the only place the
			// preview follows the mouse.
			UpdateLocation();
			RaiseDragLocationChanged();
		}

		/// <summary>
		/// Allow for the client of this Class to change the cursor to their liking...
		/// </summary>
		private void GiveFeedback(object sender, GiveFeedbackEventArgs e) {
			if (CursorOverride != null) {
				Mouse.SetCursor(CursorOverride);
				// UseDefaultCursors must be false, or WPF replaces the cursor just set with the
				// standard drag cursor.
				e.UseDefaultCursors = false;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Gets the current mouse location on screen (which is in WPF coordinates) and
		/// updates this Class to the new location.
		/// </summary>
		private void UpdateLocation() {
			if (Window != null) {
				//to offset the cursor position by some other point we need to compute
				//WPF coords on screen (rather than via the Win32 API call).  Otherwise
				//the offset would be off when we moved the cursor to another monitor
				Point ptScreen = WpfUtils.GetMousePositionOnScreen();

				//have to convert back to Win32 coordinates because the WPF engine decided that the best
				//option would be to use TWO coordinate systems (depending on WindowsFormsHost or not)
				//which makes life difficult for some corner cases where we have to move between windows.
				ptScreen = WpfUtils.WpfCoordToWin32Coord(ptScreen);

				//move the overlay window
				Window.Left = ptScreen.X - this.Offset.X;
				Window.Top = ptScreen.Y - this.Offset.Y;
			}
		}
	}

}
