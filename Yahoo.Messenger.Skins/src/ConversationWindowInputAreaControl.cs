/*
 * Implements the message input area of a conversation window. It hosts either a rich text box or a
 * plain text box, chosen by UseRichTextBox, and routes paste, smiley insertion and picker commands
 * to whichever one is active. Loaded handlers of the two editors and of the flow document store
 * references in fields. When the window's current conversation changes, the draft is saved into
 * the outgoing ConversationInfo and restored from the incoming one. Keystrokes and text changes
 * send typing notifications and schedule at most one pending background length check, which shows
 * or hides a warning tooltip. Pasting a clipboard with no text starts a file transfer instead, and
 * pasted rich content has relative hyperlinks rebased on the source address found in HTML
 * clipboard data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Yahoo.Messenger;
using Yahoo.Messenger.YmCore;
using Yahoo.Messenger.YmCore.Preferences;
using Yahoo.Shared;
using BralaNex;
using Yahoo.Shared.Behaviors.WPF;
using Yahoo.Messenger.YmDataTransfer;
using Yahoo.Messenger.Skins;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Interaction logic for ConversationWindowInputAreaControl.xaml
    /// </summary>
    public partial class ConversationWindowInputAreaControl : UserControl
    {
        /// <summary>
        /// Subscribes to Loaded before the XAML is built, so that the window-level hooks and the
        /// deferred emoticon picker are set up once the control sits inside a window.
        /// </summary>
        public ConversationWindowInputAreaControl()
            : base()
        {
            this.Loaded += new RoutedEventHandler(ConversationWindowInputAreaControl_Loaded);

            this.InitializeComponent();
        }

        /// <summary>
        /// Registers the two picker commands and the dependency properties.
        /// MobileCharacterCountLeft starts at the maximum mobile message length, so a fresh control
        /// shows the full allowance. UseRichTextBox starts as true. Focusable is forced on so the
        /// control itself can take focus, which OnGotFocus then forwards to the active editor.
        /// </summary>
        static ConversationWindowInputAreaControl()
        {
            //New routed commands for smileys and fonts
            ShowEmoticonPicker = new RoutedCommand("ShowEmoticonPicker", typeof(ConversationWindowInputAreaControl));
            ShowFontPicker = new RoutedCommand("ShowFontPicker", typeof(ConversationWindowInputAreaControl));

            MobileCharacterCountLeftProperty = DependencyProperty.Register("MobileCharacterCountLeft", typeof(int), typeof(ConversationWindowInputAreaControl),
                new UIPropertyMetadata(DiabloBaseUser.MaxMobileTextMessageLength ));

            UseRichTextBoxProperty = DependencyProperty.Register("UseRichTextBox", typeof(bool), typeof(ConversationWindowInputAreaControl),
                new UIPropertyMetadata(true));

            UIElement.FocusableProperty.OverrideMetadata(typeof(ConversationWindowInputAreaControl), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Bound in OnInitialized. A UIElement passed as the command parameter becomes the popup's
        /// placement target.
        /// </summary>
        public static RoutedCommand ShowEmoticonPicker;
        public static RoutedCommand ShowFontPicker;

        void ShowEmoticonPicker_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // When no element is passed, the picker keeps whatever placement target it had before.
            if (e.Parameter is UIElement)
            {
                UIElement element = e.Parameter as UIElement;
                this.EmoticonPicker.PlacementTarget = element;
            }
            this.EmoticonPicker.IsOpen = true;
        }

        void ShowEmoticonPicker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The emoticon picker is created at Background priority after Loaded and cleared on
            // Unloaded, so the command is disabled before creation and after unloading.
            e.CanExecute = !(this.EmoticonPicker == null);
        }

          /// <summary>
          /// Opens the font picker, anchored to the element passed as the command parameter when
          /// there is one.
          /// </summary>
          void ShowFontPicker_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is UIElement)
            {
                UIElement element = e.Parameter as UIElement;
                this.FontPicker.PlacementTarget = element;
            }

            this.FontPicker.IsOpen = true;
        }

          void ShowFontPicker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
   
            // The font picker is offered only in rich text mode, once it has loaded.
            e.CanExecute = this.UseRichTextBox && (this.FontPicker != null);
        }


        /// <summary>
        /// These bindings live on this control, so the smiley and picker commands raised by its
        /// descendants reach these handlers. Paste is bound separately on each editor in that
        /// editor's Loaded handler.
        /// </summary>
        protected override void  OnInitialized(EventArgs e)
        {
 	         base.OnInitialized(e);

             this.CommandBindings.Add(new CommandBinding(ConversationWindowCommands.InsertSmiley, InsertSmiley_Executed, InsertSmiley_CanExecute));

             this.CommandBindings.Add(new CommandBinding(ShowEmoticonPicker, ShowEmoticonPicker_Execute, ShowEmoticonPicker_CanExecute));
             this.CommandBindings.Add(new CommandBinding(ShowFontPicker, ShowFontPicker_Execute, ShowFontPicker_CanExecute));
        }

        /// <summary>
        /// Hooks the window's color picker Opened event and, when the window is a
        /// ConversationWindow, its current-conversation change event. The Unloaded handler removes
        /// these same subscriptions, and it is attached here so that it pairs with this setup.
        /// </summary>
        void ConversationWindowInputAreaControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded += new RoutedEventHandler(ConversationWindowInputAreaControl_Unloaded);

            //needed to monitor color picker popup
            YmDefaultBaseWindow window = Window.GetWindow(this) as YmDefaultBaseWindow;
            // Popup_Opened is shared with the font picker and keeps the color picker from staying
            // open alongside it.
            window.ColorPicker.Opened += new EventHandler(Popup_Opened);

            ConversationWindow cw = window as ConversationWindow;

            if (cw != null)
            {
                cw.CurrentConversationInfoChanged += new EventHandler<PropertyChangedEventArgsEx<ConversationInfo>>(cw_CurrentConversationInfoChanged);
            }

            if (_textMessageRichTextBox != null)
            {
                // Sets logical focus to the rich text box within its focus scope, so keyboard
                // focus lands there when that scope becomes active.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_textMessageRichTextBox), _textMessageRichTextBox);
            }

            //create the picker control at a reduced priority
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (ZeroArgDelegate)delegate
            {                
                //Construct an emoticon picker control
              CreateEmoticonPicker();
              return;
            }
            );
        }


        /// <summary>
        /// Detaches every subscription made in the Loaded handler, and the Loaded handler itself.
        /// </summary>
        void ConversationWindowInputAreaControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(ConversationWindowInputAreaControl_Loaded);
            this.Unloaded -= new RoutedEventHandler(ConversationWindowInputAreaControl_Unloaded);

            //unhook window needed events
            this.EmoticonPicker = null;
            // This line and the one above go through the property setters. The setters close an
            // open popup and, for the font picker, detach its Opened and Unloaded handlers.
            this.FontPicker = null;

            YmDefaultBaseWindow window = Window.GetWindow(this) as YmDefaultBaseWindow;

            // The window may be null at this point because the control can already be out of a
            // window's tree, so both the window and its picker are checked.
            if (window != null && window.ColorPicker != null)
            {
                window.ColorPicker.Opened -= new EventHandler(Popup_Opened);
            }

            ConversationWindow cw = window as ConversationWindow;

            if (cw != null)
            {
                cw.CurrentConversationInfoChanged -= new EventHandler<PropertyChangedEventArgsEx<ConversationInfo>>(cw_CurrentConversationInfoChanged);
            }
        }

        /// <summary>
        /// The rich document blocks and the plain text are swapped in turn. Each step saves the
        /// outgoing conversation's draft before loading the incoming one's.
        /// </summary>
        private void cw_CurrentConversationInfoChanged(object sender, PropertyChangedEventArgsEx<ConversationInfo> e)
        {
            UpdateBlocks(e.OldValue, e.NewValue);
            UpdateText(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// For example, when switching from conversation A to B, A.InputBlocks receives a new list
        /// holding the current Block instances, the document is cleared, and B's saved blocks are
        /// added. Clearing detaches the blocks from the document, which lets them be added back
        /// when A becomes current again.
        /// </summary>
        private void UpdateBlocks(ConversationInfo oldValue, ConversationInfo newValue)
        {
            // Store current document blocks into old ConversationInfo
            if (_doc == null)
            {
                // _doc is set only in FlowDocument_Loaded, which calls this method with a null old
                // value to catch up on a conversation chosen earlier.
                return;
            }


            if (oldValue != null)
            {
                oldValue.InputBlocks = new List<Block>(_doc.Blocks);
            }

            // Set new document blocks from new ConversationInfo
            if (newValue != null)
            {
                _doc.Blocks.Clear();

                if (newValue.InputBlocks != null)
                {
                    _doc.Blocks.AddRange(newValue.InputBlocks);
                }

                // The restored draft can exceed the limit, so the warning tooltip is re-evaluated.
                ScheduleCheckLength();
            }
        }

        /// <summary>
        /// Does for the plain text box what UpdateBlocks does for the rich document, and also
        /// refreshes the mobile character count.
        /// </summary>
        private void UpdateText(ConversationInfo oldValue, ConversationInfo newValue)
        {
            if (_textMessageTextBox == null)
            {
                return;
            }

            if (oldValue != null)
            {
                oldValue.InputText = _textMessageTextBox.Text;
            }

            // Set new text from new ConversationInfo
            if (newValue != null)
            {
                // The box is cleared first, so a conversation with no saved text gets an empty box
                // rather than the previous draft.
                _textMessageTextBox.Clear();

                if (newValue.InputText != null)
                {
                    _textMessageTextBox.Text = newValue.InputText;
                }

                ScheduleCheckLength();
            }

            // Check Mobile user's length for mobility
            if ((newValue != null) &&
                (newValue.SourceConversation != null) &&
                (newValue.SourceConversation.OtherParty != null) &&
                (newValue.SourceConversation.OtherParty.IsMobile))
            {
                // For example, a MaxMessageLength of 160 with a restored text of 30 characters
                // gives 130. For a non-mobile party, the count keeps its previous value.
                this.MobileCharacterCountLeft = newValue.SourceConversation.OtherParty.MaxMessageLength - _textMessageTextBox.Text.Length;
            }
        }

        /// <summary>
        /// Returns the tooltip of the active editor. It is null until that editor's Loaded handler
        /// has created it.
        /// </summary>
        protected ToolTip InputBoxTooltip
        {
            get
            {
                if (UseRichTextBox)
                {
                    return _rtbTooltip;
                }
                else
                {
                    return _textBoxTooltip;
                }
            }
        }

        /// <summary>
        /// Handles Opened from both the window's color picker and the font picker. When the color
        /// picker opens, this leaves it open; when the font picker opens, the color picker is
        /// closed, so the two are not shown together.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            YmDefaultBaseWindow window = Window.GetWindow(this) as YmDefaultBaseWindow;
            window.ColorPicker.IsOpen = (sender == window.ColorPicker);
        }


        /// <summary>
        /// Set when the editor loads; most methods that use these fields expect the matching editor
        /// to have loaded.
        /// </summary>
        private RichTextBox _textMessageRichTextBox;
        private ToolTip _rtbTooltip;
        private TextBox _textMessageTextBox;
        private ToolTip _textBoxTooltip;
        /// <summary>
        /// Shared by all instances and built lazily on first access of CommonAcronyms.
        /// </summary>
        private static StringDictionary _commonAcronyms;
        /// <summary>
        /// Caret position at the end of the previous KeyUp, used to find the word that a separator
        /// key has just finished.
        /// </summary>
        private TextPointer _lastCaret;
        /// <summary>
        /// True while a CheckLength call is queued. ScheduleCheckLength sets it and CheckLength
        /// clears it.
        /// </summary>
        private bool _lengthCheckScheduled;

        public static readonly DependencyProperty MobileCharacterCountLeftProperty;

        /// <summary>
        /// Stores the rich text box and takes focus only in rich mode. KeyUp drives the acronym
        /// spell-check, typing notices and length checks. Paste is bound on the box's own instance
        /// bindings, which WPF consults before the box's built-in class binding, so Paste_Executed
        /// replaces the default paste.
        /// </summary>
        void TextMessageRichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            RichTextBox rtb = sender as RichTextBox;

            if (rtb != null)
            {
                _textMessageRichTextBox = rtb;

                if (UseRichTextBox)
                {
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_textMessageRichTextBox), _textMessageRichTextBox);
                }

                _textMessageRichTextBox.KeyUp += new KeyEventHandler(_textMessageRichTextBox_KeyUp);
                _textMessageRichTextBox.Language = ConnectionPrefs.Instance.XmlLanguage;

                _textMessageRichTextBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, Paste_Executed, Paste_CanExecute));

                // The tooltip starts hidden with empty content. ShowInputBoxTooltip later fills it
                // in and shows it. Its style comes from this control's resources and is null if
                // that key is absent.
                ToolTip tt = new ToolTip();

                tt.Content = "";
                tt.Visibility = Visibility.Hidden;
                tt.PlacementTarget = rtb;

                tt.Style = this.Resources["ToolTipStyle"] as Style;

                rtb.ToolTip = tt;
                _rtbTooltip = tt;
            }
        }

        /// <summary>
        /// Same setup as the rich box, but typing is tracked through TextChanged. The current
        /// conversation's saved text is then restored, since the conversation may have been chosen
        /// before this box existed.
        /// </summary>
        void TextMessageTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                _textMessageTextBox = tb;

                if (!UseRichTextBox)
                {
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(_textMessageTextBox), _textMessageTextBox);
                }

                _textMessageTextBox.TextChanged += new TextChangedEventHandler(_textMessageTextBox_TextChanged);
                _textMessageTextBox.Language = ConnectionPrefs.Instance.XmlLanguage;

                _textMessageTextBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, Paste_Executed, Paste_CanExecute));

                ToolTip tt = new ToolTip();

                tt.Content = "";
                tt.Visibility = Visibility.Hidden;
                tt.PlacementTarget = tb;

                tt.Style = this.Resources["ToolTipStyle"] as Style;

                tb.ToolTip = tt;
                _textBoxTooltip = tt;

                ConversationWindow cw = Window.GetWindow(this) as ConversationWindow;

                if ((cw != null) && (cw.CurrentConversationInfo != null))
                {
                    UpdateText(null, cw.CurrentConversationInfo);
                }
            }
        }

        /// <summary>
        /// Reads the conversation from DataContext rather than from the window. Nothing happens
        /// unless it is a ConversationInfo with a conversation and other party.
        /// </summary>
        void _textMessageTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ConversationInfo info = this.DataContext as ConversationInfo;

            if ((info != null) && (info.SourceConversation != null) && (info.SourceConversation.OtherParty != null))
            {
                if (info.SourceConversation.OtherParty.IsMobile)
                {
                    this.MobileCharacterCountLeft = info.SourceConversation.OtherParty.MaxMessageLength - _textMessageTextBox.Text.Length;
                }

                info.SourceConversation.SendIsTypingMessage();

                ScheduleCheckLength();
            }
        }


        /// <summary>
        /// Forwards focus to the active editor. The Console line records whether Focus() succeeded.
        /// The editor field must already be set by its Loaded handler.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            bool fOk = false;

            if (UseRichTextBox)
            {
                fOk = _textMessageRichTextBox.Focus();
            }
            else
            {
                fOk = _textMessageTextBox.Focus();
            }

            Console.WriteLine("ConversationWindowInputArea: OnControlGotFocus {0}", fOk);

        }

        /// <summary>
        /// Built once and then shared. Only the keys matter, since lookups use ContainsKey, and
        /// StringDictionary compares keys without regard to case.
        /// </summary>
        public static StringDictionary CommonAcronyms
        {
            get
            {
                if (_commonAcronyms == null)
                {
                    _commonAcronyms = new StringDictionary();
                    _commonAcronyms.Add("afaik", ""); // As far as I know
                    _commonAcronyms.Add("afk", ""); // Away from keyboard
                    _commonAcronyms.Add("asap", ""); // As soon as possible
                    _commonAcronyms.Add("asl", ""); // Age/sex/location
                    _commonAcronyms.Add("atm", ""); // At the moment
                    _commonAcronyms.Add("brb", ""); // Be right back
                    _commonAcronyms.Add("btw", ""); // By the way
                    _commonAcronyms.Add("cul", ""); // See ya later
                    _commonAcronyms.Add("fwiw", ""); // For what it's worth
                    _commonAcronyms.Add("fyi", ""); // For your information
                    _commonAcronyms.Add("gr8", ""); // Great
                    _commonAcronyms.Add("ic", ""); // I see
                    _commonAcronyms.Add("imho", ""); // In my humble opinion
                    _commonAcronyms.Add("imo", ""); // In my opinion
                    _commonAcronyms.Add("jk", ""); // Just kidding
                    _commonAcronyms.Add("k", ""); // Okay
                    _commonAcronyms.Add("l8r", ""); // Later
                    _commonAcronyms.Add("lmao", ""); // Laughing my A** off
                    _commonAcronyms.Add("lol", ""); // Laughing out loud
                    _commonAcronyms.Add("nm", ""); // Never mind
                    _commonAcronyms.Add("np", ""); // No problem
                    _commonAcronyms.Add("omg", ""); // Oh my god
                    _commonAcronyms.Add("otp", ""); // On the phone
                    _commonAcronyms.Add("pls", ""); // Please
                    _commonAcronyms.Add("plz", ""); // Please
                    _commonAcronyms.Add("rotfl", ""); // Rolling on the floor laughing
                    _commonAcronyms.Add("thx", ""); // Thanks
                    _commonAcronyms.Add("thnx", ""); // Thanks
                    _commonAcronyms.Add("ttyl", ""); // Talk to you later
                    _commonAcronyms.Add("wtf", ""); // What the f***
                    _commonAcronyms.Add("wu", ""); // What's up?
                    _commonAcronyms.Add("yt", ""); // You there?
                }

                return _commonAcronyms;
            }
        }

        /// <summary>
        /// When a word-ending key is released (space, period, comma, and Oem2 and Oem1, which are
        /// slash and semicolon on a US layout), it checks the spelling error at the caret saved by
        /// the previous KeyUp. For example, after typing "brb" and then space, the saved caret sits
        /// after the final b, the error range is "brb", the trimmed lowercase text is found in
        /// CommonAcronyms, and IgnoreAll removes the mark for every occurrence.
        /// </summary>
        void _textMessageRichTextBox_KeyUp(object sender, KeyEventArgs e)
        {

            // Automatically Ignore single spell-check error words that are common IM acronyms
            if (_textMessageRichTextBox.SpellCheck.IsEnabled)
            {
                if ((e.Key == Key.Space) ||
                    (e.Key == Key.OemPeriod) ||
                    (e.Key == Key.OemComma) ||
                    (e.Key == Key.Oem2) ||
                    (e.Key == Key.Oem1))
                {
                    if (null != _lastCaret)
                    {
                        TextRange errorRange = _textMessageRichTextBox.GetSpellingErrorRange(_lastCaret);

                        if (null != errorRange)
                        {
                            SpellingError error = _textMessageRichTextBox.GetSpellingError(_lastCaret);
                            string errorText = errorRange.Text;

                            if (CommonAcronyms.ContainsKey(errorText.Trim().ToLower()))
                            {
                                error.IgnoreAll();
                            }
                        }
                    }
                }
            }

            // Recorded after the check, so the next separator key inspects the word that ends
            // here.
            _lastCaret = _textMessageRichTextBox.CaretPosition;

            ConversationInfo info = (ConversationInfo)this.DataContext;

            // Releasing Return sends no typing notification.
            if ((info != null) && (info.SourceConversation != null) && (info.SourceConversation.OtherParty != null)
                && (e.Key != Key.Return))
            {
                info.SourceConversation.SendIsTypingMessage();
            }

            ScheduleCheckLength();
        }

        /// <summary>
        /// Allows you to schedule a call to CheckLength() to be called at an ideal time. 
        /// This protects us against problems when events fire too quickly one after the other,
        /// especially fifteen characters in a row (hitting one key repeatedly). This improves performance.
        /// </summary>
        public void ScheduleCheckLength()
        {
            // Coalesces bursts of events. For example, fifteen quick keystrokes queue one
            // CheckLength on the first key; the other fourteen find the flag set and return. The
            // call runs at Background priority, after pending input has been processed, on the
            // dispatcher of the calling thread.
            if (!_lengthCheckScheduled)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, (ZeroArgDelegate)delegate { CheckLength(); } );
                _lengthCheckScheduled = true;
            }
        }

        /// <summary>
        /// Returns at once unless a check is queued, so direct calls outside ScheduleCheckLength do
        /// nothing. The flag is cleared before measuring, so edits made during the check can queue
        /// another one.
        /// </summary>
        public void CheckLength()
        {
            if (!_lengthCheckScheduled)
            {
                return;
            }
            _lengthCheckScheduled = false;

            string tempText;

            if (UseRichTextBox)
            {
                YmlToXamlConverter ymlToXAMLConverter = new YmlToXamlConverter();
                // The rich document is measured as the string produced by the converter, which can
                // differ in length from the visible text.
                tempText = (string)ymlToXAMLConverter.ConvertBack(_textMessageRichTextBox.Document, typeof(string), null, CultureInfo.CurrentCulture);
                // Hides the inactive editor's tooltip, so a warning left there after switching
                // modes does not linger.
                HideInputBoxTooltip(_textBoxTooltip);
            }
            else
            {
                tempText = _textMessageTextBox.Text;
                HideInputBoxTooltip(_rtbTooltip);
            }


            // A negative result from CheckIMLength shows the warning. Zero or more hides the
            // tooltip if it is visible.
            if (Yahoo.Messenger.YmCore.Conversation.CheckIMLength(tempText) >= 0)
            {
                // if the tooltip is being used to display a message, then hide the tip
                if ((InputBoxTooltip != null) && (InputBoxTooltip.Visibility == Visibility.Visible))
                {
                    HideInputBoxTooltip(InputBoxTooltip);
                }
            }
            else
            {
                // The text comes from the skin resources, with the literal used as the fallback.
                ShowInputBoxTooltip(SkinManager.loadStringFromSkinResourceDictionary("MaximumMessageLengthHit", "This message is too long to send.  Please shorten your message."));
            }
        }

        /// <summary>
        /// Number of characters left before the message limit of a mobile recipient is reached.
        /// </summary>
        public int MobileCharacterCountLeft
        {
            get
            {
                return (int)GetValue(MobileCharacterCountLeftProperty);
            }

            set
            {
                SetValue(MobileCharacterCountLeftProperty, value);
            }
        }

        /// <summary>
        /// Decides which editor every mode-dependent method works with. ClearTextInput clears both
        /// editors regardless of mode.
        /// </summary>
        public static readonly DependencyProperty UseRichTextBoxProperty;

        /// <summary>
        /// Returns whether the rich text box is used instead of the plain text box
        /// </summary>
        public bool UseRichTextBox
        {
            get
            {
                return (bool)GetValue(UseRichTextBoxProperty);
            }

            set
            {
                SetValue(UseRichTextBoxProperty, value);
            }
        }


        /// <summary>
        /// Built in code by CreateEmoticonPicker rather than taken from markup.
        /// </summary>
        private EmoticonPick _emoticonPick;

        /// <summary>
        /// Dependency/Dispose safe member to wrap the emoticon picker.
        /// </summary>
        protected EmoticonPick EmoticonPicker
        {
            get
            {
                return _emoticonPick;
            }

            // Assigning the same instance does nothing. A replaced picker is closed first, so its
            // popup is not left open.
            set
            {
                if (_emoticonPick != value)
                {
                    if (_emoticonPick != null)
                    {
                        _emoticonPick.IsOpen = false;
                    }

                    _emoticonPick = value;
                }
            }
        }

        /// <summary>
        /// Runs at Background priority from the Loaded handler. The picker centers on its placement
        /// target, sits 5 pixels higher, and closes on Escape or on losing focus.
        /// </summary>
        private void CreateEmoticonPicker()
        {
            //called on a lower priority after the control loads
            EmoticonPick emoticonPicker = new EmoticonPick();
            emoticonPicker.UseSnapshotOnAnimation = true;
            emoticonPicker.AutoClose = PopupControl.AutoCloseMode.AutoCloseOnEscapeOrLostFocus;

            emoticonPicker.Placement = PlacementMode.Center;
            emoticonPicker.HorizontalOffset = 0;
            emoticonPicker.VerticalOffset = -5; //move up 5 pixels
            this.EmoticonPicker = emoticonPicker;
        }

        private FontPick _fontPicker;
        /// <summary>
        /// Dependency/Dispose safe member to wrap the font picker.
        /// </summary>
        protected FontPick FontPicker
        {
            get
            {
                return _fontPicker;
            }

            // Moves the Opened and Unloaded subscriptions from the old picker to the new one.
            // Because an identical value is ignored, reassigning the same picker never attaches
            // handlers twice.
            set
            {
                if (_fontPicker != value)
                {
                    if (_fontPicker != null)
                    {
                        _fontPicker.IsOpen = false;
                        _fontPicker.Opened -= new EventHandler(Popup_Opened);
                        _fontPicker.Unloaded -= new RoutedEventHandler(FontPicker_Unloaded);
                    }

                    _fontPicker = value;

                    if (_fontPicker != null)
                    {
                        _fontPicker.Opened += new EventHandler(Popup_Opened);
                        _fontPicker.Unloaded += new RoutedEventHandler(FontPicker_Unloaded);
                    }
                }
            }
        }

        /// <summary>
        /// The font picker registers itself here when it loads. A sender that is not a FontPick
        /// sets the property to null.
        /// </summary>
        private void FontPicker_Loaded(object sender, RoutedEventArgs e)
        {
            this.FontPicker = sender as FontPick;            
        }

        void FontPicker_Unloaded(object sender, RoutedEventArgs e)
        {
            this.FontPicker = null;
        }

        /// <summary>
        /// Paste is disabled when the active editor is read-only.
        /// </summary>
        private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {            
            e.CanExecute = !(UseRichTextBox ? _textMessageRichTextBox.IsReadOnly : _textMessageTextBox.IsReadOnly);
        }

        /// <summary>
        /// Encodes the clipboard image as a JPEG and sends it as a file transfer to the other
        /// party. GetTempFileName creates an empty .tmp file; adding ".jpg" gives a second name
        /// such as "tmpA1.tmp.jpg", which is the file written here.
        /// </summary>
        private void PasteImage()
        {           
            if (Clipboard.ContainsImage() && (this.DataContext != null) && (this.DataContext is ConversationInfo))
            {
                ConversationInfo info = (ConversationInfo)this.DataContext;

                if ((info.SourceConversation != null) && (info.SourceConversation.OtherParty != null))
                {
                    string fn = Path.GetTempFileName();
                    fn += ".jpg";
            
                    using (FileStream fs = new FileStream(fn, System.IO.FileMode.Create))
                    {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(Clipboard.GetImage()));
                        encoder.Save(fs);
                    }
                    
                    ArrayList images = new ArrayList();
                    images.Add(fn);
                    FileTransferSessionControl.BeginNewFileTransfer(info.SourceConversation.OtherParty, null, images);
                }
            }            
        }

        /// <summary>
        /// Copies the dropped file paths into an ArrayList, the form BeginNewFileTransfer takes
        /// here, and starts one transfer to the other party.
        /// </summary>
        private void PasteFileList()
        {
            if (Clipboard.ContainsFileDropList() && (this.DataContext != null) && (this.DataContext is ConversationInfo))
            {
                ConversationInfo info = (ConversationInfo)this.DataContext;

                if ((info.SourceConversation != null) && (info.SourceConversation.OtherParty != null))
                {
                    System.Collections.Specialized.StringCollection files = Clipboard.GetFileDropList();

                    ArrayList fileArray = new ArrayList();

                    foreach (string f in files)
                    {
                        fileArray.Add(f);
                    }

                    FileTransferSessionControl.BeginNewFileTransfer(info.SourceConversation.OtherParty, null, fileArray);
                }
            }
        }

        /// <summary>
        /// Both helpers run, and each checks its own clipboard format, so a clipboard holding both
        /// an image and a file list starts two transfers and inserts nothing.
        /// </summary>
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A clipboard with no text goes out as an image or file transfer instead.
            if (!Clipboard.ContainsText())
            {
                PasteImage();
                PasteFileList();
                return;
            }

            if (UseRichTextBox)
            {
                // The default paste runs first. If the clipboard carried XAML, RTF or HTML, the
                // whole document is then rebased and filtered, not only the pasted part.
                _textMessageRichTextBox.Paste();

                if (Clipboard.ContainsText(TextDataFormat.Xaml) ||
                    Clipboard.ContainsText(TextDataFormat.Rtf) ||
                    Clipboard.ContainsText(TextDataFormat.Html))
                {
                    _convertRelativeUrisToAbsolute(_textMessageRichTextBox.Document);
                    Yahoo.Messenger.YmCore.YmlToXamlConverter.FilterDocumentContent(_textMessageRichTextBox.Document);
                }
            }
            else
            {
                _textMessageTextBox.Paste();
            }
        }

        /// <summary>
        /// Text in the HTML clipboard format carries a header whose "SourceURL:" line names the
        /// page the content came from. The pattern's dot does not cross a newline, so the match
        /// ends at that line. Substring(10) removes the 10-character "SourceURL:" prefix, and a
        /// bare prefix with no address yields the empty string, which is skipped.
        /// </summary>
        private static void _convertRelativeUrisToAbsolute(FlowDocument doc)
        {
            if (Clipboard.ContainsText(TextDataFormat.Html))
            {
                Match myMatch = Regex.Match(Clipboard.GetText(TextDataFormat.Html), @"SourceURL:(.*)", RegexOptions.Multiline);

                if (myMatch.Length >= 10)  // minimum "SourceURL:*" length is 10
                {
                    string baseUrl = myMatch.ToString().Substring(10);

                    if (baseUrl != string.Empty)
                    {
                        foreach (Block block in doc.Blocks)
                        {
                            _convertHyperlinksToAbsolute(block, new Uri(baseUrl));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the element tree recursively. Relative Hyperlink targets are resolved against the
        /// base; Span children are visited, including those of Hyperlink, which derives from Span.
        /// Paragraph, Section, List and Table contents are descended into. Other block and inline
        /// types are left unchanged. For example, a base of ".../docs/page.html" and a link of
        /// "b.html" give ".../docs/b.html".
        /// </summary>
        private static void _convertHyperlinksToAbsolute(TextElement te, Uri baseUrl)
        {
            if (te is Inline)
            {
                if (te is Hyperlink)
                {
                    Hyperlink hl = te as Hyperlink;

                    if (hl.NavigateUri != null && !hl.NavigateUri.IsAbsoluteUri)
                    {
                        // Links that are already absolute, or that have no target, keep their
                        // value.
                        hl.NavigateUri = new Uri(baseUrl, hl.NavigateUri);
                    }
                }

                if (te is Span)
                {
                    Span sp = te as Span;

                    foreach (Inline spanIn in sp.Inlines)
                    {
                        _convertHyperlinksToAbsolute(spanIn, baseUrl);
                    }
                }
            }
            else if (te is Block)
            {
                if (te is Paragraph)
                {
                    Paragraph p = te as Paragraph;

                    foreach (Inline pIn in p.Inlines)
                    {
                        _convertHyperlinksToAbsolute(pIn, baseUrl);
                    }
                }
                else if (te is Section)
                {
                    Section sec = te as Section;

                    foreach (Block b in sec.Blocks)
                    {
                        _convertHyperlinksToAbsolute(b, baseUrl);
                    }
                }
                else if (te is List)
                {
                    List l = te as List;

                    foreach (ListItem li in l.ListItems)
                    {
                        foreach (Block b in li.Blocks)
                        {
                            _convertHyperlinksToAbsolute(b, baseUrl);
                        }
                    }
                }
                else if (te is Table)
                {
                    Table tab = te as Table;

                    foreach (TableRowGroup tabRowGroup in tab.RowGroups)
                    {
                        foreach (TableRow tabRow in tabRowGroup.Rows)
                        {
                            foreach (TableCell tabCell in tabRow.Cells)
                            {
                                foreach (Block b in tabCell.Blocks)
                                {
                                    _convertHyperlinksToAbsolute(b, baseUrl);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when DataContext is a ConversationInfo with a conversation and other party,
        /// and IsCapableOf returns true for the shown capability. Otherwise it is disabled.
        /// </summary>
        private void InsertSmiley_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((this.DataContext != null) && (this.DataContext is ConversationInfo))
            {
                ConversationInfo info = (ConversationInfo)this.DataContext;

                if ((info.SourceConversation != null) && (info.SourceConversation.OtherParty != null))
                {
                    e.CanExecute = info.SourceConversation.OtherParty.IsCapableOf(Capabilities.Recipient_does_not_have_text_conferencing_enabled);
                    return;
                }
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Appends the smiley's RegexPattern text at the end of the active editor rather than at
        /// the caret. A parameter that is not a Smiley is ignored.
        /// </summary>
        private void InsertSmiley_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is Yahoo.Messenger.YmCore.Smiley)
            {
                if (UseRichTextBox)
                {
                    if (_textMessageRichTextBox != null)
                    {
                        RichTextBoxHelper.AppendText(_textMessageRichTextBox, (e.Parameter as Yahoo.Messenger.YmCore.Smiley).RegexPattern);
                        // Collapses the selection to its end so the caret follows the inserted
                        // text.
                        _textMessageRichTextBox.Selection.Select(_textMessageRichTextBox.Selection.End, _textMessageRichTextBox.Selection.End);
                        _textMessageRichTextBox.Focus();
                    }
                }
                else
                {
                    if (_textMessageTextBox != null)
                    {
                        _textMessageTextBox.Text = _textMessageTextBox.Text + (e.Parameter as Yahoo.Messenger.YmCore.Smiley).RegexPattern;
                        _textMessageTextBox.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// The rich text box's document, stored when it loads. UpdateBlocks saves and restores
        /// drafts through it.
        /// </summary>
        private FlowDocument _doc;
        void FlowDocument_Loaded(object sender, RoutedEventArgs e)
        {
            _doc = sender as FlowDocument;

            ConversationWindow cw = Window.GetWindow(this) as ConversationWindow;

            if ((cw != null) && (cw.CurrentConversationInfo != null))
            {
                UpdateBlocks(null, cw.CurrentConversationInfo);
            }
        }

        /// <summary>
        /// Shows the message on the active editor's tooltip, so that editor must have loaded first.
        /// </summary>
        public void ShowInputBoxTooltip(string message)
        {
            InputBoxTooltip.Content = message;
            InputBoxTooltip.IsOpen = true;
            InputBoxTooltip.Visibility = Visibility.Visible;
        }

        public void HideInputBoxTooltip(ToolTip tt)
        {
            if (tt != null)
            {
                tt.IsOpen = false;
                tt.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns the plain text of the active editor, using the shared conversion helper for rich
        /// content.
        /// </summary>
        public string CurrentMessageAsText()
        {
            if (this.UseRichTextBox)
            {
                return ConversationAreaControl.GetTextAsText(_textMessageRichTextBox);
            }
            else
            {
                return _textMessageTextBox.Text;
            }
        }

        /// <summary>
        /// Removes all text and smileys from the edit area, preserving undo.
        /// </summary>
        public void ClearTextInput()
        {
            // The deletion runs inside one change block with undo switched off, and the previous
            // undo setting is restored afterwards.
            RichTextBox rtb = _textMessageRichTextBox;

            if (rtb != null)
            {
                bool wasEnabled = rtb.IsUndoEnabled;
                rtb.IsUndoEnabled = false;
                using (rtb.DeclareChangeBlock())
                {
                    TextPointer contentEnd = rtb.Document.ContentEnd;

                    // When the document ends in a paragraph, the selection stops at the last
                    // insertion position before that end, so a paragraph remains to type into once
                    // the deletion is done.
                    if (contentEnd.GetAdjacentElement(LogicalDirection.Backward) is Paragraph)
                    {
                        contentEnd = contentEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                    }

                    rtb.Selection.Select(rtb.Document.ContentStart, contentEnd);
                    EditingCommands.Delete.Execute(null, rtb);
                }
                rtb.IsUndoEnabled = wasEnabled;
            }

            // The plain text box is emptied as well, whichever mode is active.
            if (_textMessageTextBox != null)
            {
                _textMessageTextBox.Text = "";
            }
        }

        
    }
}
