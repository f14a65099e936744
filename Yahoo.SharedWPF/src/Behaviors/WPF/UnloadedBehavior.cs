namespace Yahoo.Shared.Behaviors.WPF {
	/// <summary>
	/// What a window animates when it is unloaded.
	/// </summary>
	public enum UnloadedBehavior {
		None,
		Disable,
	}
}
