using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Yahoo.Shared;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;

namespace Yahoo.SharedWPF {
	public static class WpfUtils {
		/// <summary>
		/// Depth-first search of the visual descendants of parent (not parent itself) for the first
		/// one that is a childType; null if there is none or parent is null.
		/// </summary>
		public static DependencyObject GetVisualChildOfType(DependencyObject parent, Type childType) {
			return GetVisualChild(parent, delegate(DependencyObject child) { return childType.IsInstanceOfType(child); });
		}

		/// <summary>
		/// As above, matching the full name of the child's type.
		/// </summary>
		public static DependencyObject GetVisualChildOfType(DependencyObject parent, string fullTypeName) {
			return GetVisualChild(parent, delegate(DependencyObject child) { return child.GetType().FullName == fullTypeName; });
		}

		private static DependencyObject GetVisualChild(DependencyObject parent, Predicate<DependencyObject> match) {
			if (!(parent is Visual || parent is Visual3D)) {
				return null;
			}
			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++) {
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);
				if (match(child)) {
					return child;
				}
				DependencyObject found = GetVisualChild(child, match);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Moves the window so that it lies inside the work area of the monitor its top-left corner
		/// is on (or the nearest one). A window larger than the work area keeps its top-left corner
		/// visible.
		/// </summary>
		public static void EnsureWindowIsInView(Window window, bool bFullyVisible) {
			Point topLeft = WpfCoordToWin32Coord(new Point(window.Left, window.Top));
			Drawing.Rectangle area = Forms.Screen.FromPoint(new Drawing.Point((int)topLeft.X, (int)topLeft.Y)).WorkingArea;
			Point areaTopLeft = Win32CoordToWpfCoord(new Point(area.Left, area.Top));
			Point areaBottomRight = Win32CoordToWpfCoord(new Point(area.Right, area.Bottom));

			window.Left = Math.Max(areaTopLeft.X, Math.Min(window.Left, areaBottomRight.X - window.ActualWidth));
			window.Top = Math.Max(areaTopLeft.Y, Math.Min(window.Top, areaBottomRight.Y - window.ActualHeight));
		}

		/// <summary>
		/// The mouse position on screen in WPF units.
		/// </summary>
		public static Point GetMousePositionOnScreen() {
			Win32.POINT pt;
			Win32.GetCursorPos(out pt);
			return Win32CoordToWpfCoord(new Point(pt.X, pt.Y));
		}

		/// <summary>
		/// True when the mouse is inside the visual's on-screen rectangle, whatever WPF's own mouse
		/// state says (it is unreliable during drag and drop).
		/// </summary>
		public static bool IsMouseOverUsingWin32(Visual visual) {
			Win32.POINT pt;
			if (!Win32.GetCursorPos(out pt)) {
				return false;
			}
			Rect bounds = VisualTreeHelper.GetDescendantBounds(visual);
			Rect screenBounds = new Rect(visual.PointToScreen(bounds.TopLeft), visual.PointToScreen(bounds.BottomRight));
			return screenBounds.Contains(new Point(pt.X, pt.Y));
		}

		public static Point WpfCoordToWin32Coord(Point pt) {
			double scale = DpiScale;
			return new Point(pt.X * scale, pt.Y * scale);
		}

		private static Point Win32CoordToWpfCoord(Point pt) {
			double scale = DpiScale;
			return new Point(pt.X / scale, pt.Y / scale);
		}

		/// <summary>
		/// Device pixels per WPF unit (1 at 96 DPI).
		/// </summary>
		private static double DpiScale {
			get {
				using (Drawing.Graphics g = Drawing.Graphics.FromHwnd(IntPtr.Zero)) {
					return g.DpiX / 96.0;
				}
			}
		}
	}
}
