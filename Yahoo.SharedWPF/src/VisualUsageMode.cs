namespace Yahoo.SharedWPF {
	/// <summary>
	/// How PreviewDragHelper pictures the dragged visual.
	/// </summary>
	public enum VisualUsageMode {
		None,			//no preview window
		VisualBrush,	//live view of the visual
		Snapshot,		//bitmap taken when the drag starts
	}
}
