using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Yahoo.Messenger.YmCore;
using System.Windows.Media;

namespace Yahoo.Messenger.Skins
{
    public partial class MenuView : PopupControl
    {
        protected DataTemplate _menuTemplate;
        protected Menu _menu;

        public MenuView()
        {
            InitializeComponent();
        }

        public DataTemplate TheMenuTemplate
        {
            get
            {
                return _menuTemplate;
            }
            set
            {
                _menuTemplate = value;
                this.RaisePropertyChanged("TheMenuTemplate");
            }
        }

        #region public Menu TheMenu { get; set; }

        /// <summary>
        /// The menu that gets displayed, replacing the child content.
        /// </summary>
        public Menu TheMenu
        {
            get { return _menu; }
            set
            {
                // Reassigning the same menu is skipped, so its items never get MouseEnter hooked
                // twice.
                if (_menu != value)
                {
                    // clean up the old menu
                    if (_menu != null)
                    {
                        // Unhook first so the old menu's items stop opening submenus through this
                        // view.
                        UnhookMenuItemMouseEvents(_menu);
                    }

                    // set our new value
                    _menu = value;
                    
                    // if it is not null, set the style and data context; hook events
                    if (_menu != null)
                    {
                        // If the resource is not found, the menu keeps whatever style it already
                        // has.
                        Style menuStyle = TryFindResource("MenuStyle1") as Style;
                        if (menuStyle != null)
                        {
                            _menu.Style = menuStyle;
                        }

                        // A null DataContext is not pushed, so the menu keeps its inherited one.
                        if (this.DataContext != null)
                        {
                            _menu.DataContext = this.DataContext;
                        }

                        HookMenuItemMouseEvents(_menu);
                    }

                    // yell that this changed
                    this.RaisePropertyChanged("TheMenu");
                }
            }
        }

        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        #region public static void SetBlockContextMenuView(DependencyObject dependencyObject, bool value) { ... }

        public static void SetBlockContextMenuView(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(BlockContextMenuViewProperty, value);
        }

        #endregion

        #region public static bool GetBlockContextMenuView(DependencyObject dependencyObject) { ... }

        public static bool GetBlockContextMenuView(DependencyObject dependencyObject)
        {
            // The cast cannot see null, because the property defaults to false.
            return (bool)dependencyObject.GetValue(BlockContextMenuViewProperty);
        }

        #endregion

        #region public static DependencyProperty SetContextMenuView

        public static void SetContextMenuView(DependencyObject dependencyObject, MenuView mv)
        {
            dependencyObject.SetValue(ContextMenuViewProperty, mv);
        }

        #endregion

        #region public static DependencyProperty GetContextMenuView

        public static MenuView GetContextMenuView(DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(ContextMenuViewProperty) as MenuView;
        }

        #endregion

        #region public static DependencyProperty ContextMenuViewProperty = ...

        public static readonly DependencyProperty BlockContextMenuViewProperty =
            DependencyProperty.RegisterAttached("BlockContextMenuView",
                                 typeof(bool),
                                 typeof(MenuView),
                                 new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ContextMenuViewProperty =
            DependencyProperty.RegisterAttached("ContextMenuView",
                                 typeof(MenuView),
                                 typeof(MenuView),
                                 new FrameworkPropertyMetadata(
                                 new PropertyChangedCallback(ContextMenuViewPropertyChanged)
                                 ));

        #endregion

        #region private static Dictionary<MenuView, int> Menus { get; set; }

        private static Dictionary<MenuView, int> _Menus;
        /// <summary>
        /// Keeps track of all MenuViews that are open in case we want to close them all programatically
        /// </summary>
        private static Dictionary<MenuView, int> Menus
        {
            // The dictionary is created lazily on first use.
            get { return _Menus ?? (_Menus = new Dictionary<MenuView, int>()); }
        }

        #endregion

        #region private static void ContextMenuViewPropertyChanged(DependencyObject dependencyObject, ...

        /// <summary>
        /// Adds mouse up, unload and data context event handlers to the control and sets the placement target,
        /// placement mode and data context of the attached menu
        /// </summary>
        /// <param name="dependencyObject">The control to which the custom menu is attached</param>
        /// <param name="e">The change arguments holding the newly attached menu</param>
        private static void ContextMenuViewPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = dependencyObject as FrameworkElement;
            // Targets that are not FrameworkElements keep the property value but get no handlers,
            // so the menu never opens for them.
            if (element == null) { return; }
            // Handlers are taken off first, so a second attach adds them only once.
            element.Unloaded -= new RoutedEventHandler(element_Unloaded);
            element.MouseUp -= new MouseButtonEventHandler(ui_MouseUp);
            element.DataContextChanged -= new DependencyPropertyChangedEventHandler(element_DataContextChanged);
            element.Unloaded += new RoutedEventHandler(element_Unloaded);
            element.MouseUp += new MouseButtonEventHandler(ui_MouseUp);
            element.DataContextChanged += new DependencyPropertyChangedEventHandler(element_DataContextChanged);

            MenuView old = e.OldValue as MenuView;
            if (old != null && Menus.ContainsKey(old) && --Menus[old] <= 0)
            {
                Menus.Remove(old);
            }

            MenuView mv = e.NewValue as MenuView;
            if (mv != null)
            {
                // This is a reference count of the elements a single MenuView is attached to. One
                // view shared by three list rows holds 3 and stays tracked until all three unload.
                if (Menus.ContainsKey(mv))
                {
                    Menus[mv]++;
                }
                else
                {
                    Menus[mv] = 1;
                }

                // These settings are the initial placement; each right click overwrites the
                // target, data context and offsets.
                mv.PlacementTarget = element;
                mv.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                mv.AutoClose = AutoCloseMode.MouseLeave;
                mv.DataContext = element.DataContext;
            }
        }

        #endregion

        #region private void RecursivelySetCommandTargetsAndIsEnabled(DependencyObject checkObject)

        /// <summary>
        /// Any commands bound to menu items need to have their command target and isEnabled state set
        /// Command targets needed to be set when the menu template holder gets loaded, otherwise the command
        /// can not be used by the menu item
        /// </summary>
        /// <param name="checkObject">The dependency object to test if it is a MenuItem and has a command attached; initially passed the menu template holder</param>
        private void RecursivelySetCommandTargetsAndIsEnabled(DependencyObject checkObject)
        {
            if (checkObject == null) { return; }

            if (checkObject is MenuItem)
            {
                MenuItem mi = checkObject as MenuItem;
                if (mi.Command != null)
                {
                    // Commands route from the element that was right-clicked. IsEnabled is
                    // computed here once, when the template holder loads, and nothing in this
                    // class recomputes it later.
                    mi.CommandTarget = this.PlacementTarget;
                    mi.IsEnabled = mi.Command.CanExecute(mi.CommandParameter);
                }
            }
            // Only elements already in the visual tree at load time are reached.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(checkObject); i++)
            {
                RecursivelySetCommandTargetsAndIsEnabled(VisualTreeHelper.GetChild(checkObject, i));
            }
        }
        #endregion

        #region public static bool IsAnyContextMenuOpen

        public static bool IsAnyContextMenuOpen
        {
            get
            {
                foreach (MenuView mv in Menus.Keys)
                {
                    if (mv.IsOpen)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public static void CloseAllContextMenus()
        {
            foreach (MenuView mv in Menus.Keys)
            {
                mv.IsOpen = false;
            }
        }

        #endregion

        #region private static void element_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)

        /// <summary>
        /// When the element that is attach the custom context menu has its data context changed, 
        /// set its context menu's data context to match its own
        /// </summary>
        /// <param name="sender">Element whose data context changes</param>
        /// <param name="e">The change arguments holding the new data context</param>
        private static void element_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element == null) { return; }

            MenuView mv = GetContextMenuView(element);

            if (mv != null)
            {
                mv.DataContext = e.NewValue;
            }
        }

        #endregion

        #region private static void element_Unloaded(object sender, RoutedEventArgs e)

        /// <summary>
        /// When an element with MenuView attached is unloaded, remove event handlers
        /// </summary>
        private static void element_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                // The handlers are removed so the element no longer opens or updates this menu
                // after it unloads; they come back when it loads again.
                element.Unloaded -= new RoutedEventHandler(element_Unloaded);
                element.DataContextChanged -= new DependencyPropertyChangedEventHandler(element_DataContextChanged);
                element.MouseUp -= new MouseButtonEventHandler(ui_MouseUp);
                element.Loaded += new RoutedEventHandler(element_Loaded);

                MenuView mv = GetContextMenuView(element);
                if (mv != null)
                {
                    if (Menus.ContainsKey(mv) == true)
                    {
                        // The entry is removed at zero so that IsAnyContextMenuOpen and
                        // CloseAllContextMenus skip views with no attached element left.
                        Menus[mv]--;
                        if (Menus[mv] <= 0)
                        {
                            Menus.Remove(mv);
                        }
                    }
                }
            }
        }

        private static void element_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.Loaded -= new RoutedEventHandler(element_Loaded);
            ContextMenuViewPropertyChanged(element, new DependencyPropertyChangedEventArgs(ContextMenuViewProperty, null, GetContextMenuView(element)));
        }
        #endregion

        #region private static void ui_MouseUp(object sender, MouseButtonEventArgs e)

        /// <summary>
        /// When the control this menu is attached to has a right click mouse up event sets the placement target 
        /// and opens the menu at the location of the mouse click (not including non-media visuals)
        /// </summary>
        private static void ui_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only the right button opens the menu; left and middle clicks are ignored here.
            if (e.ChangedButton == MouseButton.Right)
            {
                DependencyObject checkObject;
                // Walk from the clicked element up to the sender. Each nested element gets a
                // chance to claim the click first: its own MenuView, a standard ContextMenu, or a
                // block flag all stop this menu from opening. The Visual check must stay at the
                // end of the body, because VisualTreeHelper.GetParent throws for anything that is
                // not a Visual or Visual3D, such as a Run.
                for (checkObject = e.OriginalSource as DependencyObject;
                    checkObject != null;
                    checkObject = VisualTreeHelper.GetParent(checkObject))
                {
                    // if we've looped back to the event's sender, we're done looking
                    if (checkObject == sender) { break; }

                    // if the Visual has its own ContextMenuView set, it handles the click
                    if (GetContextMenuView(checkObject) != null) { return; }

                    // if it has a standard context menu, it handles the click
                    if (checkObject.GetValue(ContextMenuProperty) != null) { return; }

                    // if it has ContextMenuView blocked, don't open the menu
                    if (GetBlockContextMenuView(checkObject)) { return; }

                    // if it's not a media visual, don't open the menu
                    if (!(checkObject is Visual)) { return; }
                }

                // nothing between the clicked object and the sender interferes with the context menu, 
                // so use the sender for context menu placement
                DependencyObject senderDependencyObject = sender as DependencyObject;
                FrameworkElement senderFrameworkElement = sender as FrameworkElement;

                MenuView mv = GetContextMenuView(senderDependencyObject);
                if (mv != null)
                {
                    // The data context is re-synced from the sender every time the menu opens.
                    mv.DataContext = senderFrameworkElement.DataContext;
                    mv.PlacementTarget = senderFrameworkElement;
                    // The offsets are relative to the sender because Placement is Relative. A
                    // click at (40, 12) inside the element puts the popup's top-left 40 px right
                    // and 12 px down from the element's top-left.
                    Point p = e.GetPosition(senderFrameworkElement);
                    mv.VerticalOffset = p.Y;
                    mv.HorizontalOffset = p.X;
                    mv.IsOpen = true;
                }
            }
        }

        #endregion

        private void MenuTemplateHolderLoaded(object sender, EventArgs e)
        {
            ContentPresenter cp = sender as ContentPresenter;
            if (cp != null)
            {
                // Passing true as handledEventsToo means the popup still hears Click after a
                // MenuItem or its command marks it handled. Any item click therefore closes the
                // popup.
                cp.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(SomethingClicked), true);
                RecursivelySetCommandTargetsAndIsEnabled(cp);
                // This assignment runs after the command targets are set. Assigning TheMenu is
                // what hooks the hover handlers.
                TheMenu = FindTheMenu(cp);
            }
        }

        private void MenuTemplateHolderUnloaded(object sender, EventArgs e)
        {
            // Setting null unhooks MouseEnter from every item of the old menu.
            TheMenu = null;
        }

        /// <summary>
        /// Returns the Menu child of the passed in object by recursively looping through it's visual children
        /// </summary>
        /// <param name="checkObject">The dependency object to be checked</param>
        /// <returns>The first Menu found in the tree</returns>
        private Menu FindTheMenu(DependencyObject checkObject)
        {
            if (checkObject == null) { return null; }
            if (checkObject is Menu)
            {
                return checkObject as Menu;
            }
            else
            {
                // The search is depth-first in child order, so the first Menu found wins.
                for (int i = 0, iLimit = VisualTreeHelper.GetChildrenCount(checkObject); i < iLimit; i++)
                {
                    Menu result = FindTheMenu(VisualTreeHelper.GetChild(checkObject, i));
                    if (result != null) { return result; }
                }
            }
            return null;
        }

        private void HookMenuItemMouseEvents(Menu menu)
        {
            // Entries that are not MenuItem, such as data items from an ItemsSource, are skipped
            // and get no hover handler.
            foreach (object entry in menu.Items)
            {
                MenuItem item = entry as MenuItem;
                if (item != null)
                {
                    RecursivelyHookMenuItemAndChildren(item);
                }
            }
        }

        private void RecursivelyHookMenuItemAndChildren(MenuItem item)
        {
            foreach (object entry in item.Items)
            {
                MenuItem child = entry as MenuItem;
                if (child != null)
                {
                    RecursivelyHookMenuItemAndChildren(child);
                }
            }
            // Every MenuItem at any depth is hooked. The handler walks back up to the top-level
            // header, so hovering anywhere inside a branch keeps that branch open.
            item.MouseEnter += new MouseEventHandler(MenuItem_MouseEnter);
        }

        private void UnhookMenuItemMouseEvents(Menu menu)
        {
            foreach (object entry in menu.Items)
            {
                MenuItem item = entry as MenuItem;
                if (item != null)
                {
                    RecursivelyUnhookMenuItemAndChildren(item);
                }
            }
        }

        private void RecursivelyUnhookMenuItemAndChildren(MenuItem item)
        {
            foreach (object entry in item.Items)
            {
                MenuItem child = entry as MenuItem;
                if (child != null)
                {
                    RecursivelyUnhookMenuItemAndChildren(child);
                }
            }
            item.MouseEnter -= new MouseEventHandler(MenuItem_MouseEnter);
        }

        private void SomethingClicked(object sender, RoutedEventArgs e)
        {
            // Any item click closes the whole popup, including open submenus.
            this.IsOpen = false;
        }

        private void MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                OpenTopLevelSubMenu(item);
            }
        }

        /// <summary>
        /// This climbs through logical parents until it reaches a TopLevelHeader. It stops silently
        /// if the chain reaches a non-MenuItem parent first.
        /// </summary>
        private void OpenTopLevelSubMenu(MenuItem item)
        {
            if (item != null)
            {
                if (item.Role == MenuItemRole.TopLevelHeader)
                {
                    // The submenu is opened only when it is closed, so repeated hover events do
                    // not toggle it.
                    if (item.IsSubmenuOpen == false)
                    {
                        item.IsSubmenuOpen = true;
                    }
                }
                else if (item.Parent is MenuItem)
                {
                    OpenTopLevelSubMenu(item.Parent as MenuItem);
                }
            }
        }


    }
}
