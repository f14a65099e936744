/*
 * Runs or stops the Rotater storyboard from the control's resources, following the IsRunning
 * dependency property. The storyboard is looked up on Loaded and dropped on Unloaded.
 * UpdateAnimation is the only place that starts or stops it, and it is called both when IsRunning
 * changes and when the storyboard is found, so whichever of the two happens last decides the
 * state. While no storyboard is held, changes to IsRunning are only recorded and animate nothing.
 */
namespace Yahoo.Messenger.Skins
{
	using System;
	using System.Security.Permissions;
	using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.ComponentModel;

    public partial class WaitIndicatorControl : UserControl, INotifyPropertyChanged
	{
        /// <summary>
        /// Defaults to false; every change calls UpdateAnimation on the owning control.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(
            "IsRunning",
            typeof(bool),
            typeof(WaitIndicatorControl),
            new UIPropertyMetadata(false,
                delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
                {
                    WaitIndicatorControl control = obj as WaitIndicatorControl;
                    control.UpdateAnimation();
                }));

        public WaitIndicatorControl()
		{
            // Must use the loaded event otherwise the skin is not set.
            this.Loaded += new RoutedEventHandler(WaitIndicatorControl_Loaded);
            this.Unloaded += new RoutedEventHandler(WaitIndicatorControl_Unloaded);
			this.InitializeComponent();
		}

        void WaitIndicatorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // TryFindResource gives null when the skin defines no Rotater, and the as cast gives
            // null for anything that is not a Storyboard. Either way the control has no animation.
            _sb = TryFindResource("Rotater") as Storyboard;
            UpdateAnimation();
        }

        void WaitIndicatorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The storyboard stops and is dropped, but IsRunning keeps its value and binding, so
            // a control put back into the tree looks it up again on Loaded and resumes.
            if (_sb != null)
            {
                _sb.Stop(this);
                _sb = null;
            }
        }

        private Storyboard Storyboard
        {
            get { return _sb; }
            set
            {
                if (_sb != value)
                {
                    bool isRunning = IsRunning;
                    if (_sb != null)
                    {
                        IsRunning = false;
                    }
                    _sb = value;
                    if (_sb != null)
                    {
                        IsRunning = isRunning;
                    }
                }
            }
        }

		public bool IsRunning
		{
			get { return (bool)GetValue(IsRunningProperty); }
			set { SetValue(IsRunningProperty, value); }
        }

        private void UpdateAnimation()
        {
            if (_sb != null)
            {
                if (IsRunning)
                {
                    // Started with the control as the containing object and isControllable set to
                    // true, so the later Stop(this) calls can stop this same run.
                    _sb.Begin(this, true);
                }
                else
                {
                    _sb.Stop(this);
                }
            }
        }

        private Storyboard _sb;

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(String propName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
