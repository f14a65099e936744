/*
 * Registers two attached dependency properties, LoadedBehavior and UnloadedBehavior, that any
 * DependencyObject can carry. Each defaults to None, and each has the static Get and Set pair that
 * XAML uses to read and write it. Nothing in this class acts on the values.
 */
using System.Windows;

namespace Yahoo.Shared.Behaviors.WPF {
	/// <summary>
	/// Attached properties that say which load and unload animations an element takes part in.
	/// </summary>
	public static class AnimationBehaviorHost {
		/// <summary>
		/// Registered as attached, so it can be set on elements of any type. An element that never
		/// sets it reads the default, None.
		/// </summary>
		public static readonly DependencyProperty LoadedBehaviorProperty = DependencyProperty.RegisterAttached("LoadedBehavior", typeof(LoadedBehavior),
			typeof(AnimationBehaviorHost), new PropertyMetadata(LoadedBehavior.None));

		public static readonly DependencyProperty UnloadedBehaviorProperty = DependencyProperty.RegisterAttached("UnloadedBehavior", typeof(UnloadedBehavior),
			typeof(AnimationBehaviorHost), new PropertyMetadata(UnloadedBehavior.None));

		/// <summary>
		/// XAML finds these accessors by the registered name with Get or Set in front, so renaming
		/// one breaks markup that uses the property.
		/// </summary>
		public static LoadedBehavior GetLoadedBehavior(DependencyObject obj) {
			return (LoadedBehavior)obj.GetValue(LoadedBehaviorProperty);
		}
		public static void SetLoadedBehavior(DependencyObject obj, LoadedBehavior value) {
			obj.SetValue(LoadedBehaviorProperty, value);
		}

		public static UnloadedBehavior GetUnloadedBehavior(DependencyObject obj) {
			return (UnloadedBehavior)obj.GetValue(UnloadedBehaviorProperty);
		}
		public static void SetUnloadedBehavior(DependencyObject obj, UnloadedBehavior value) {
			obj.SetValue(UnloadedBehaviorProperty, value);
		}
	}
}
