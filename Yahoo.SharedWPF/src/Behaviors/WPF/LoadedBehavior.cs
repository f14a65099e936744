namespace Yahoo.Shared.Behaviors.WPF {
	/// <summary>
	/// What a window animates when it is loaded.
	/// </summary>
	public enum LoadedBehavior {
		None,
		Disable,
	}
}
