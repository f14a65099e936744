/*
 * Keeps the signed-in user's contacts in an observable list and listens to each entry's
 * PropertyChanged while it is in the list, so one BuddyPropertyChanged event reports a change of
 * any entry together with the entry and the property name. Items enter and leave only through the
 * four overridden ObservableCollection methods, so each of them adds or removes the subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The current user's contact list. Relays the property changes of its entries through
    /// BuddyPropertyChanged.
    /// </summary>
    public class DiabloUserCollection : ObservableCollection<DiabloUser>
    {
        public event EventHandler<BuddyPropertyChangedEventArgs> BuddyPropertyChanged;

        public bool ContainsUUID( string uniqueUserId )
        {
            // Linear scan with ordinal string equality; it returns on the first match, so several
            // entries sharing one id still give true.
            foreach ( DiabloUser user in this )
            {
                if ( user.UniqueUserId == uniqueUserId )
                {
                    return true;
                }
            }
            return false;
        }

        protected override void InsertItem( int index, DiabloUser item )
        {
            item.PropertyChanged += new PropertyChangedEventHandler( Buddy_PropertyChanged );
            base.InsertItem( index, item );
        }

        protected override void SetItem( int index, DiabloUser item )
        {
            // The replaced entry is unsubscribed before the base call, while this[index] still
            // holds it.
            this[index].PropertyChanged -= new PropertyChangedEventHandler( Buddy_PropertyChanged );
            item.PropertyChanged += new PropertyChangedEventHandler( Buddy_PropertyChanged );
            base.SetItem( index, item );
        }

        protected override void RemoveItem( int index )
        {
            this[index].PropertyChanged -= new PropertyChangedEventHandler( Buddy_PropertyChanged );
            base.RemoveItem( index );
        }

        protected override void ClearItems()
        {
            // base.ClearItems does not go through RemoveItem, so every entry is unsubscribed here.
            foreach ( DiabloUser user in this )
            {
                user.PropertyChanged -= new PropertyChangedEventHandler( Buddy_PropertyChanged );
            }
            base.ClearItems();
        }

        void Buddy_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            EventHandler<BuddyPropertyChangedEventArgs> handler = BuddyPropertyChanged;
            if ( handler != null )
            {
                handler( this, new BuddyPropertyChangedEventArgs( sender as DiabloUser, e.PropertyName ) );
            }
        }
    }
}
