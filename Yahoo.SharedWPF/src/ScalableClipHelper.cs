using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Yahoo.SharedWPF {
	/// <summary>
	/// Attached properties that keep an element's Clip rebuilt to its current size, because a fixed
	/// clip geometry would not scale with the element.
	/// </summary>
	public class ScalableClipHelper {

		public enum ClipType {
			None,
			RoundRect,		//scalable round rectangle with radius on all corners
			RoundedBottomRect, //bottom corners rounded, others square; only one radius parm for all corners.
		}


		public static readonly DependencyProperty ClipTypeProperty = DependencyProperty.RegisterAttached("ClipType", typeof(ClipType),
			typeof(ScalableClipHelper), new UIPropertyMetadata(ClipType.None, (DependencyObject obj, DependencyPropertyChangedEventArgs args) => {
				if (obj is FrameworkElement) {
					//update the clip geometry based on the clip type:
					UpdateHandlers((FrameworkElement)obj);
				}
			}));

		public static ClipType GetClipType(DependencyObject obj) {
			return (ClipType)obj.GetValue(ScalableClipHelper.ClipTypeProperty);
		}
		public static void SetClipType(DependencyObject obj, ClipType value) {
			obj.SetValue(ScalableClipHelper.ClipTypeProperty, value);
		}

		public static readonly DependencyProperty RoundRectRadiusProperty = DependencyProperty.RegisterAttached("RoundRectRadius",
			typeof(double), typeof(ScalableClipHelper), new UIPropertyMetadata(0.0, (DependencyObject obj, DependencyPropertyChangedEventArgs args) => {
				if (obj is FrameworkElement) {
					//update the clip geometry use scales round rect geometry
					UpdateClip(obj as FrameworkElement);
				}
			}));

		public static double GetRoundRectRadius(DependencyObject obj) {
			return (double)obj.GetValue(ScalableClipHelper.RoundRectRadiusProperty);
		}
		public static void SetRoundRectRadius(DependencyObject obj, double value) {
			obj.SetValue(ScalableClipHelper.RoundRectRadiusProperty, value);
		}

		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius",
			typeof(CornerRadius), typeof(ScalableClipHelper), new UIPropertyMetadata(new CornerRadius(0), (DependencyObject obj, DependencyPropertyChangedEventArgs args) => {
				if (obj is FrameworkElement) {
					//update the clip geometry use scales round rect geometry
					UpdateClip(obj as FrameworkElement);
				}
			}));

		public static CornerRadius GetCornerRadius(DependencyObject obj) {
			return (CornerRadius)obj.GetValue(ScalableClipHelper.CornerRadiusProperty);
		}
		public static void SetCornerRadius(DependencyObject obj, CornerRadius value) {
			obj.SetValue(ScalableClipHelper.CornerRadiusProperty, value);
		}

		private static void UpdateHandlers(FrameworkElement fe) {
			ClipType ct = GetClipType(fe);
			// Setting None removes the size and load handlers; UpdateClip then takes the default
			// branch and clears Clip.
			if (ct == ClipType.None) {
				//remove our handlers..
				fe.Loaded -= new RoutedEventHandler(ElementLoaded);
				fe.SizeChanged -= new SizeChangedEventHandler(ElementSizeChanged);
				// Windows also listen to ContentRendered, since their final size can be known only
				// after the first render.
				if (fe is Window) {
					((Window)fe).ContentRendered -= new EventHandler(ElementContentRendered);
				}

			}else{
				//add the handlers so we can keep tabs on the element geometry
				fe.Loaded += new RoutedEventHandler(ElementLoaded);
				fe.SizeChanged += new SizeChangedEventHandler(ElementSizeChanged);
				if(fe is Window){
				((Window)fe).ContentRendered += new EventHandler(ElementContentRendered);
			}

			}
			UpdateClip(fe);

		}

		private static void ElementContentRendered(object sender, EventArgs e) {
			UpdateClip(sender as FrameworkElement);
		}

		private static void ElementLoaded(object sender, RoutedEventArgs e) {
			UpdateClip(sender as FrameworkElement);
		}

		private static void ElementSizeChanged(object sender, SizeChangedEventArgs e) {
			UpdateClip(sender as FrameworkElement);
		}

		private static void UpdateClip(FrameworkElement fe) {
			// Before Loaded, ActualWidth and ActualHeight are not final, so the clip is built from
			// the Loaded handler instead.
			if (fe != null && fe.IsLoaded) {
				switch (GetClipType(fe)) {

					#region RoundedRect
					case ClipType.RoundRect:
						if (fe.ActualHeight > 0 && fe.ActualWidth > 0) {
							CornerRadius cRadius = GetCornerRadius(fe); 
							
							double w = fe.ActualWidth;
							double h = fe.ActualHeight;

							double tl = cRadius.TopLeft;
							double tr = cRadius.TopRight;
							double br = cRadius.BottomRight;
							double bl = cRadius.BottomLeft;

							// Each radius must be smaller than both width and height; otherwise no
							// clip is set and any earlier clip stays.
							if(tl<w && tr<w && br<w && bl<w && tl<h && tr<h && br<h && bl<h ){
								PathGeometry g = new PathGeometry();
								// The invariant culture keeps decimal points in the path text; a
								// comma would break the path mini-language.
								string pfcData = string.Format(System.Globalization.NumberFormatInfo.InvariantInfo,
									"M {0},0 "+ //move to start top left corner
									"A {0},{0} 90 0 0 0,{0} "+	//arc: top left corner down to the left side

									"L 0,{1} " +	//line: left side to bottom left corner
									"A {2},{2} 90 0 0 {2},{3} " +	//arc: bottom left corner

									"L {4},{3} " + //line: bottom edge to corner radius point
									"A {5},{5} 90 0 0 {6},{7} " + //arc: bottom right corner

									"L {6},{8} "+ //line: right side up to top right corner
									"A {8},{8} 90 0 0 {9},0", //arc: top right corner
									tl,
									h - bl,
									bl,
									h,
									w-br,
									br,
									w,
									h-br,
									tr,
									w-tr);

								g.Figures = (PathFigureCollection)new PathFigureCollectionConverter().ConvertFromString(pfcData);
								fe.Clip = g;

							} else {
								System.Diagnostics.Trace.WriteLineIf(Yahoo.Shared.OSUtils.TraceSwitch.TraceError, string.Format("Cannot create RoundedBottomRect scaled clip on {0}, height smaller than radius", fe.Name));
							}
						}else{
							System.Diagnostics.Trace.WriteLineIf(Yahoo.Shared.OSUtils.TraceSwitch.TraceError, string.Format("Cannot create RoundedBottomRect scaled clip on {0}", fe.Name));
						}
						break;
					#endregion

					#region RoundedBottomRect
					//rounded bottom corners with square top corners: a round rectangle
					//combined with a square rectangle covering all but the bottom radius
					case ClipType.RoundedBottomRect:
							
						if (fe.ActualHeight > 0 && fe.ActualWidth > 0) {
							double radius = GetRoundRectRadius(fe);
							// The radius must be below the height, or the square top part would
							// have a negative height.
							if (radius < fe.ActualHeight) {
								RectangleGeometry main = new RectangleGeometry(
									new Rect(0, 0, fe.ActualWidth, fe.ActualHeight),
									radius,
									radius
									);

								RectangleGeometry top = new RectangleGeometry(
									new Rect(0, 0, fe.ActualWidth, fe.ActualHeight - radius),
									0,
									0
									);

								// The union of a fully rounded rectangle and a square one that
								// stops radius short of the bottom leaves only the bottom corners
								// rounded.
								GeometryGroup g = new GeometryGroup();
								g.Children.Add(main);
								g.Children.Add(top);
								g.FillRule = FillRule.Nonzero;

								fe.Clip = g;
							} else {
								System.Diagnostics.Trace.WriteLineIf(Yahoo.Shared.OSUtils.TraceSwitch.TraceError, string.Format("Cannot create RoundedBottomRect scaled clip on {0}, height smaller than radius", fe.Name));
							}
						} else {
							System.Diagnostics.Trace.WriteLineIf(Yahoo.Shared.OSUtils.TraceSwitch.TraceError, string.Format("Cannot create RoundedBottomRect scaled clip on {0}", fe.Name));
						}

					break;
				#endregion

				default:
						fe.Clip = null;
						break;
				}
			}
		}
	}
}
