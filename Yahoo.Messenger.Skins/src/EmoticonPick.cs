/*
 * Shows smileys in a popup through the "cvs" CollectionViewSource resource, filtering out hidden
 * ones, and closes the popup after any button inside it is clicked. Initialization hooks Unloaded,
 * a Button.Click handler and the filter; unloading removes all three.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    public partial class EmoticonPick : PopupControl
    {
        private CollectionViewSource _cvs;
        SmileyCollection _smileys = new SmileyCollection();

        public EmoticonPick()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.Unloaded += EmoticonPick_Unloaded;
            base.AddHandler(Button.ClickEvent, new RoutedEventHandler(this.OnButtonClick));
            // TryFindResource returns null when no such resource exists, and the setter then
            // attaches no filter.
            CVS = this.TryFindResource("cvs") as CollectionViewSource;
        }

        private CollectionViewSource CVS
        {
            get { return _cvs; }
            set
            {
                // Moves the Filter handler from the old source to the new one, so assigning null
                // detaches it and reassigning the same source never subscribes twice.
                if (_cvs != value)
                {
                    if (_cvs != null)
                    {
                        _cvs.Filter -= this.VisibleSmileyFilter;
                    }
                    _cvs = value;
                    if (_cvs != null)
                    {
                        _cvs.Filter += this.VisibleSmileyFilter;
                    }
                }
            }
        }

        void EmoticonPick_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= EmoticonPick_Unloaded;
            // A new delegate with the same target and method equals the one added, so this removes
            // it.
            base.RemoveHandler(Button.ClickEvent, new RoutedEventHandler(this.OnButtonClick));
            CVS = null;
        }

        public SmileyCollection Smileys
        {
            get { return _smileys; }
        }

        void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Technically any button click, but because we validated the data source well,
            // any button click must be the smiley's button.

            if (this.UseIsOpenAux)
            {
                this.IsOpenAux = false;
            }
            else
            {
                this.IsOpen = false;
            }
        }

        void VisibleSmileyFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = !(e.Item as Smiley).IsHidden;
        }
    }
}
