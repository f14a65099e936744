/*
 * Adds an attached Command property that makes a Hyperlink run an ICommand when clicked. Setting a
 * non-null command subscribes static Click and Unloaded handlers, and setting null unsubscribes
 * them. On click, a RoutedCommand is checked and executed against CommandTarget, falling back to
 * the link itself; any other ICommand just gets CommandParameter. Unloading drops the handlers and
 * waits for the next Loaded to restore them while a command is still set.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Documents;

namespace Yahoo.SharedWPF {
	public class HyperlinkHelper : DependencyObject {

		/// <summary>
		/// Only Hyperlink targets react to changes. On other objects the value is merely stored.
		/// </summary>
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand),
			typeof(HyperlinkHelper), new UIPropertyMetadata(null, (DependencyObject obj, DependencyPropertyChangedEventArgs args) => {
				Hyperlink h = obj as Hyperlink;
				if (h != null) {
					ICommand c = args.NewValue as ICommand;
					if (c != null) {
						AddHandlers(h);

					} else {
						RemoveHandlers(h);
					}
				}
			}));

		public static ICommand GetCommand(DependencyObject obj) {
			return (ICommand)obj.GetValue(HyperlinkHelper.CommandProperty);
		}
		public static void SetCommand(DependencyObject obj, ICommand value) {
			obj.SetValue(HyperlinkHelper.CommandProperty, value);
		}


		private static void AddHandlers(Hyperlink link) {
			if (link != null) {
				// The handlers are static methods, so removing first keeps repeated command
				// changes from subscribing Click twice.
				RemoveHandlers(link);

				link.Unloaded += new RoutedEventHandler(link_Unloaded);
				link.Click += new RoutedEventHandler(link_Click);
			}
		}
		private static void RemoveHandlers(Hyperlink link) {
			if (link != null) {
				link.Unloaded -= new RoutedEventHandler(link_Unloaded);
				link.Click -= new RoutedEventHandler(link_Click);
			}
		}

		private static void link_Unloaded(object sender, RoutedEventArgs e) {
			// Handlers are dropped on Unload and added back if the link loads again later.
			RemoveHandlers(sender as Hyperlink);
			((Hyperlink)sender).Loaded += new RoutedEventHandler(link_Loaded);
		}

		private static void link_Loaded(object sender, RoutedEventArgs e) {
			Hyperlink link = (Hyperlink)sender;
			// The Loaded handler is one-shot; it unsubscribes itself before possibly re-adding the
			// others.
			link.Loaded -= new RoutedEventHandler(link_Loaded);
			if (GetCommand(link) != null) {
				AddHandlers(link);
			}
		}

		private static void link_Click(object sender, RoutedEventArgs e) {
			Hyperlink link = sender as Hyperlink;
			ICommand c = HyperlinkHelper.GetCommand(link);
			if (c != null) {
				if (c is RoutedCommand) {
					RoutedCommand rc = c as RoutedCommand;
					IInputElement target = link.CommandTarget;
					// A RoutedCommand needs an element to start routing from, so the link is used
					// when no CommandTarget is set.
					if (target == null) { target = link; }
					if (rc.CanExecute(link.CommandParameter, target)) {
						rc.Execute(link.CommandParameter, target);
					}

				} else if(c.CanExecute(link.CommandParameter)){
					c.Execute(link.CommandParameter);
				}
			}
		}
	}
}
