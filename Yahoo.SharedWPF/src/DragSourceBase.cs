using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Yahoo.SharedWPF {
	/// <summary>
	/// Describes one drag for PreviewDragHelper.DoDragDrop: what is dragged, how it looks and which
	/// data goes with it.
	/// </summary>
	public abstract class DragSourceBase {
		//the visual shown while dragging, instead of the source element
		private Visual _visualOverride;
		public Visual VisualOverride {
			get { return _visualOverride; }
			set { _visualOverride = value; }
		}

		private UIElement _sourceElement;
		public UIElement SourceElement {
			get { return _sourceElement; }
			set { _sourceElement = value; }
		}

		private Cursor _cursorOverride;
		public Cursor CursorOverride {
			get { return _cursorOverride; }
			set { _cursorOverride = value; }
		}

		private bool _doSnapBack = false;
		public bool DoSnapBack {
			get { return _doSnapBack; }
			set { _doSnapBack = value; }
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

		private DragDropEffects _allowedEffects = DragDropEffects.Copy;
		public DragDropEffects AllowedEffects {
			get { return _allowedEffects; }
			set { _allowedEffects = value; }
		}

		/// <summary>
		/// The data to drag, built when the drag starts.
		/// </summary>
		public abstract DataObject GetDataObject(UIElement actualSource, Point offset);
	}
}
