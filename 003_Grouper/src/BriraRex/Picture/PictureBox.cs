namespace BriraRex.Picture {
	/// <summary>
	/// drag-mode - inner resize. Corner or edge detection. Options.
	/// </summary>
	public enum DragMode {
		/// <summary>
		/// Grip detection mode used while resizing the crop area.
		/// </summary>
		Corner = 0,
		Edge = 1,
		None = 2
	}
	/// <summary>
	/// scale mode. Best fit or manual resize. Options.
	/// </summary>
	public enum PictureScaleMode {
		/// <summary>
		/// Scale mode values are compared by number, so the existing values must not be renumbered.
		/// </summary>
		BestFit = 0,
		Manual = 1,
	}
	/// <summary>
	/// select bttns locations and area of 'move'
	/// </summary>
	public enum SelectionPart {
		/// <summary>
		/// The four corner values come first, from 0 to 3, ahead of the edges, Move and None.
		/// </summary>
		TopLeft = 0, TopRight, BottomRight, BottomLeft,
		Top, Right, Bottom, Left, Move, None
	}
}
