/*
 * Shows a skinned message box, either modal or modeless. Each static Show or ShowModeless overload
 * fills its missing arguments from the public static defaults and passes them on to the
 * five-argument form. That form builds a fresh instance, sets the message, title, image and
 * buttons in that order, and shows it. The Image and Buttons setters turn those values into
 * bindable Show* flags, and the Image setter supplies a resource title when the title is empty. On
 * load the window is raised, moved onto its owner and given default focus. The Yes, No, OK and
 * Cancel handlers record Result and close the window, and the modal Show returns that Result.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;


namespace Yahoo.Messenger.Skins
{
    public partial class StyledMessageBox : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Used as the parent by the overloads that take no parent argument. When it is null, the
        /// box gets no owner.
        /// </summary>
        public static Window ParentWindowDefault = null;
        public static MessageBoxButton ButtonDefault = MessageBoxButton.OK;
        public static MessageBoxImage ImageDefault = MessageBoxImage.Asterisk;
        /// <summary>
        /// Evaluated once, when the class is first initialised, from the skin resources with a
        /// fallback string.
        /// </summary>
        public static string TitleDefault = YmCore.SkinManager.loadStringFromSkinResourceDictionary("YahooMessengerForVista", "Yahoo! Messenger for Vista");

        public static MessageBoxResult Show(string message)
        { return Show(message, TitleDefault); }
        public static MessageBoxResult Show(string message, string title)
        { return Show(message, title, ButtonDefault); }
        public static MessageBoxResult Show(string message, string title, MessageBoxButton button)
        { return Show(message, title, button, ImageDefault); }
        public static MessageBoxResult Show(string message, string title, MessageBoxButton button, MessageBoxImage image)
        { return Show(ParentWindowDefault, message, title, button, image); }

        public static MessageBoxResult Show(UIElement parent, string message)
        { return Show(parent, message, TitleDefault); }
        public static MessageBoxResult Show(UIElement parent, string message, string title)
        { return Show(parent, message, title, ButtonDefault); }
        public static MessageBoxResult Show(UIElement parent, string message, string title, MessageBoxButton button)
        { return Show(parent, message, title, button, ImageDefault); }
        public static MessageBoxResult Show(UIElement parent, string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            Window parentWindow = null;
            // Window.GetWindow finds the window that holds parent, and that window becomes Owner.
            // A null parent leaves Owner null.
            if (parent != null) {  parentWindow = Window.GetWindow(parent);}

            StyledMessageBox box = new StyledMessageBox();
            box.MessageString = message;
            // Title is set before Image because the Image setter replaces a null or empty title
            // with a resource string. For example, Show("x", "") with the default Asterisk image
            // ends up with the MessageBoxInformation title.
            box.Title = title;
            box.Image = image;
            box.Buttons = button;
            box.Owner = parentWindow;
            // ShowDialog blocks until a button handler, or any other close, ends the dialog. If
            // the window closes without a handler, Result keeps its default value,
            // MessageBoxResult.None.
            box.ShowDialog();
            return box.Result;
        }

        public static void ShowModeless(string message)
        { ShowModeless(message, TitleDefault); }
        public static void ShowModeless(string message, string title)
        { ShowModeless(message, title, ButtonDefault); }
        public static void ShowModeless(string message, string title, MessageBoxButton button)
        { ShowModeless(message, title, button, ImageDefault); }
        public static void ShowModeless(string message, string title, MessageBoxButton button, MessageBoxImage image)
        { ShowModeless(ParentWindowDefault, message, title, button, image); }

        public static void ShowModeless(UIElement parent, string message)
        { ShowModeless(parent, message, TitleDefault); }
        public static void ShowModeless(UIElement parent, string message, string title)
        { ShowModeless(parent, message, title, ButtonDefault); }
        public static void ShowModeless(UIElement parent, string message, string title, MessageBoxButton button)
        { ShowModeless(parent, message, title, button, ImageDefault); }
        public static void ShowModeless(UIElement parent, string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            Window parentWindow = null;
            if (parent != null) { parentWindow = Window.GetWindow(parent); }

            StyledMessageBox box = new StyledMessageBox();
            box.MessageString = message;
            box.Title = title;
            box.Image = image;
            box.Buttons = button;
            box.Owner = parentWindow;
            // Show returns at once, so no answer is available to the caller.
            box.Show();
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate{};
        protected void RaisePropertyChanged(string propName)
        { PropertyChanged(this, new PropertyChangedEventArgs(propName)); }

        private string _messageString = string.Empty;
        /// <summary>
        /// Protected, so boxes are created only through the static Show methods or through
        /// subclasses.
        /// </summary>
        protected StyledMessageBox()
        {
            InitializeComponent();
            this.Loaded += StyledMessageBox_Loaded;
        }


        protected void StyledMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource exists only once the window has a native handle, which is why this
            // work runs on Loaded.
            System.Windows.Interop.HwndSource src = System.Windows.PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            if (null != src)
            {
                Yahoo.Shared.Win32.SetWindowPos(src.Handle, Yahoo.Shared.Win32.HWND_TOP, 0, 0, 0, 0, 0x0001 | 0x0002); // SWP_NOSIZE | SWP_NOMOVE: only brought to the top
            }

            if (Owner != null)
            {
                // Puts this window's top-left corner on the owner's. The view check below runs
                // afterwards, so it judges the final position.
                this.Left = Owner.Left;
                this.Top = Owner.Top;
            }

            Yahoo.SharedWPF.WpfUtils.EnsureWindowIsInView(this, true);

            // Yes/No boxes focus No and OK boxes focus OK, so pressing the focused button from the
            // keyboard answers No rather than Yes. Any other button value leaves focus where it
            // is.
            switch (Buttons)
            {
                case MessageBoxButton.YesNoCancel:
                case MessageBoxButton.YesNo:
                    btnNo.Focus();
                    break;
                case MessageBoxButton.OK:
                case MessageBoxButton.OKCancel:
                    btnOk.Focus();
                    break;
            }
        }

        private MessageBoxButton _buttons;
        public MessageBoxButton Buttons
        {
            get { return _buttons; }
            // The setter only turns flags on and never off. That is enough because each box is new
            // and every flag starts false. For example, OKCancel sets ShowOk and ShowCancel and
            // leaves ShowYes and ShowNo false.
            protected set
            {
                _buttons = value;
                switch (_buttons)
                {
                    case MessageBoxButton.OK:
                        ShowOk = true;
                        break;
                    case MessageBoxButton.OKCancel:
                        ShowOk = true;
                        ShowCancel = true;
                        break;
                    case MessageBoxButton.YesNo:
                        ShowYes = true;
                        ShowNo = true;
                        break;
                    case MessageBoxButton.YesNoCancel:
                        ShowCancel = true;
                        ShowYes = true;
                        ShowNo = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Written only by the button handlers below and read by Show after ShowDialog returns.
        /// </summary>
        protected MessageBoxResult _result;
        protected MessageBoxResult Result
        {
            get { return _result; }
            set { _result = value; }
        }


        public string MessageString
        {
            get { return _messageString; }
            protected set
            {
                _messageString = value;
                RaisePropertyChanged("MessageString");
            }
        }

        private MessageBoxImage _image = MessageBoxImage.None;
        public MessageBoxImage Image
        {
            get { return _image; }
            protected set
            {
                _image = value;
                // The enum has aliases, so Error and Stop reach the Hand case, Warning reaches the
                // Exclamation case and Information reaches the Asterisk case. Only other numeric
                // values reach default. FindResource throws if a key cannot be resolved from this
                // window.
                switch (_image)
                {
                    // Leaves the Warning, Question and Error flags alone, relying on them still
                    // being false from their initialisers.
                    case MessageBoxImage.None:
                        ShowImage = false;
                        ShowInformationImage = false;
                        break;
                    case MessageBoxImage.Hand:
                        // With Title "" and MessageBoxImage.Error, this branch sets the
                        // MessageBoxError title and shows only the error image.
                        if ((Title == null) || (Title.Length == 0)) { Title = this.FindResource("MessageBoxError").ToString(); }
                        ShowImage = true;
                        ShowInformationImage = false;
                        ShowWarningImage = false;
                        ShowQuestionImage = false;
                        ShowErrorImage = true;
                        break;
                    case MessageBoxImage.Question:
                        if ((Title == null) || (Title.Length == 0)) { Title = this.FindResource("MessageBoxQuestion").ToString(); }
                        ShowImage = true;
                        ShowInformationImage = false;
                        ShowWarningImage = false;
                        ShowQuestionImage = true;
                        ShowErrorImage = false;
                        break;
                    case MessageBoxImage.Exclamation:
                        if ((Title == null) || (Title.Length == 0)) { Title = this.FindResource("MessageBoxWarning").ToString(); }
                        ShowImage = true;
                        ShowInformationImage = false;
                        ShowWarningImage = true;
                        ShowQuestionImage = false;
                        ShowErrorImage = false;
                        break;
                    case MessageBoxImage.Asterisk:
                        if ((Title == null) || (Title.Length == 0)) { Title = this.FindResource("MessageBoxInformation").ToString(); }
                        ShowImage = true;
                        ShowInformationImage = true;
                        ShowWarningImage = false;
                        ShowQuestionImage = false;
                        ShowErrorImage = false;
                        break;
                    default:
                        // Unlisted values still show the information image, but under the
                        // MessageBoxMessage title.
                        if ((Title == null) || (Title.Length == 0)) { Title = this.FindResource("MessageBoxMessage").ToString();}
                        ShowImage = true;
                        ShowInformationImage = true;
                        ShowWarningImage = false;
                        ShowQuestionImage = false;
                        ShowErrorImage = false;
                        break;
                }
            }
        }


        #region Launcher Specific Items
        /// <summary>
        /// Each handler stores its answer before Close, so ShowDialog returns with it.
        /// </summary>
        protected void OnNo(object sender, EventArgs e)
        {
            Result = MessageBoxResult.No;
            this.Close();
        }
        protected void OnYes(object sender, EventArgs e)
        {
            Result = MessageBoxResult.Yes;
            this.Close();
        }
        protected void OnOk(object sender, EventArgs e)
        {
            Result = MessageBoxResult.OK;
            this.Close();
        }
        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            this.Close();
        }
        #endregion

        private bool _showImage = false;
        /// <summary>
        /// These setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged, so XAML bindings show or hide the matching image or button.
        /// </summary>
        public bool ShowImage
        {
            get { return _showImage; }
            set
            {
                _showImage = value;
                RaisePropertyChanged("ShowImage");
            }
        }

        private bool _showInformationImage = false;
        public bool ShowInformationImage
        {
            get { return _showInformationImage; }
            set
            {
                _showInformationImage = value;
                RaisePropertyChanged("ShowInformationImage");
            }
        }

        private bool _showErrorImage = false;
        public bool ShowErrorImage
        {
            get { return _showErrorImage; }
            set
            {
                _showErrorImage = value;
                RaisePropertyChanged("ShowErrorImage");
            }
        }

        private bool _showWarningImage = false;
        public bool ShowWarningImage
        {
            get { return _showWarningImage; }
            set
            {
                _showWarningImage = value;
                RaisePropertyChanged("ShowWarningImage");
            }
        }

        private bool _showQuestionImage = false;
        public bool ShowQuestionImage
        {
            get { return _showQuestionImage; }
            set
            {
                _showQuestionImage = value;
                RaisePropertyChanged("ShowQuestionImage");
            }
        }

        /// <summary>
        /// Set only through the Buttons setter, which keeps button visibility in step with the
        /// chosen MessageBoxButton.
        /// </summary>
        private bool _showYes = false;
        public bool ShowYes
        {
            get { return _showYes; }
            protected set
            {
                _showYes = value;
                RaisePropertyChanged("ShowYes");
            }
        }
        
        private bool _showNo = false;
        public bool ShowNo
        {
            get { return _showNo; }
            protected set
            {
                _showNo = value;
                RaisePropertyChanged("ShowNo");
            }
        }

        private bool _showOk = false;
        public bool ShowOk
        {
            get { return _showOk; }
            protected set
            {
                _showOk = value;
                RaisePropertyChanged("ShowOk");
            }
        }

        private bool _showCancel = false;
        public bool ShowCancel
        {
            get { return _showCancel; }
            protected set
            {
                _showCancel = value;
                RaisePropertyChanged("ShowCancel");
            }
        }
        



        /// <summary>
        /// DragMove needs the left mouse button to be down, which holds inside a left-button-down
        /// handler. It moves the window until the button is released.
        /// </summary>
        protected void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
