using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmCore
{
  //
  // IM ARCHIVING MECHANISM
  //
  // Passing false as bOnlyHistorical would essentially archive all messages
  // Calling it with bOnlyHistorical = true will only archive historical 
  // messages (and leave the non-historical) ones in the convo...
  // 
  public class MessageArchive : Dictionary<string, List<Message>>
  {
    void _Archive(Conversation convo, bool bOnlyHistoricalMessages)
    {
      if (convo != null && convo.OtherParty != null && convo.Messages.Count > 0)
      {
        List<Message> msgs = null;
        int latestHistoricalIndex = 0;

        if (this.ContainsKey(convo.OtherParty.UniqueUserId))
        {
          // Grab the existing messages for this user...
          msgs = this[convo.OtherParty.UniqueUserId];
        }
        else
        {
          // New set of messages for this user...
          msgs = new List<Message>();

          this[convo.OtherParty.UniqueUserId] = msgs;
        }

        bool isFirstHistoricalMessage = true;
        
        // Walking from newest to oldest lets messages be removed from the conversation without
        // shifting the ones not yet visited.
        for (int i = convo.Messages.Count-1; i >=0; i--)
        {
          Message m = convo.Messages[i];

          // Only saving historical text messages...
          if (m is TextMessage)
          {
            if (!bOnlyHistoricalMessages || m.IsHistorical)
            {
              // Archived messages are marked historical so a later ArchiveHistoricals call picks
              // them up again after Retrieve.
              m.IsHistorical = true;

              // The newest matching message is appended at the end of the list. Each older one is
              // then inserted at that same index, ahead of the newer ones. For example, with
              // stored [A] and conversation [x,y,z], the list becomes [A,z], then [A,y,z], then
              // [A,x,y,z]. The batch keeps its chronological order after anything archived
              // earlier.
              if (isFirstHistoricalMessage)
              {
                msgs.Add(m);

                isFirstHistoricalMessage = false;

                latestHistoricalIndex = msgs.Count - 1;
              }
              else
              {
                msgs.Insert(latestHistoricalIndex, m);
              }

              // Remove from the chat window...
              if (bOnlyHistoricalMessages)
              {
                convo.Messages.Remove(m);
              }
            }            
          }
        }

        // In full mode every message leaves the conversation, including non-text ones, which are
        // dropped without being archived.
        if (!bOnlyHistoricalMessages)
        {
          convo.Messages.Clear();
        }
      }      
    }

    public void Archive(Conversation convo)
    {
      this._Archive(convo, false);
    }

    public void ArchiveHistoricals(Conversation convo)
    {
      this._Archive(convo, true);
    }

    public void Retrieve(Conversation convo)
    {
      if (convo != null && convo.OtherParty != null && this.ContainsKey(convo.OtherParty.UniqueUserId))
      {
        List<Message> msgs = this[convo.OtherParty.UniqueUserId];
        

        // Inserting at index 0 from last to first puts the archived messages ahead of the
        // conversation's current ones, still in chronological order.
        for (int i = msgs.Count - 1; i >= 0; i--)
        {
          convo.Messages.Insert(0, msgs[i]);
        }

        // The user's entry is emptied and removed, so each archived message is restored only once.
        msgs.Clear();
        this[convo.OtherParty.UniqueUserId] = null;
        this.Remove(convo.OtherParty.UniqueUserId);
       }
    }
  }

  ///<summary>
  ///Represents a group of missed IMs from a single sender.
  ///Derived from ObservableCollection to facilitate data-binding on the UI
  ///would be notified of addition of new messages and updated accordingly
  ///</summary>

  public class MissedMessageGroup : ObservableCollection<Message>
  {
        
    DiabloBaseUser _sender = null;
    DateTime _timeStamp = DateTime.Now;
   
      
    /// <summary>
    /// Constructor
    /// </summary>        
    public MissedMessageGroup(DiabloBaseUser sender)
    {
      this.Sender = sender;
    }
        
    protected void OnPropertyChanged(string propName)
    {
      this.OnPropertyChanged(new PropertyChangedEventArgs(propName));
    }

        
        
    #region public properties
    public DiabloBaseUser Sender
    {
      get
      {
        return _sender;
      }

      protected set
      {
        _sender = value;
        OnPropertyChanged("Sender");
      }
    }
        
    public DateTime TimeStamp
    {
      get
      {
        return _timeStamp;
      }

      protected set
      {
        _timeStamp = value;
        OnPropertyChanged("TimeStamp");
      }
    }
        
    #endregion
        

    /// <summary>
    /// Returns false and adds nothing when the message has no sender or comes from someone else.
    /// </summary>
    public bool AddMessage(Message msg)
    {
      // make sure the sender is correct...
      if (msg.Sender != null && msg.Sender.Equals(this.Sender))
      {
        this.Add(msg);

        // TimeStamp follows the most recently added message, not the time the group was created.
        TimeStamp = msg.TimeStamp;

        return true;
      }      

      return false;
    }
  }

  ///<summary>
  ///A collection of MissedMessageSender groups
  ///</summary>
  public class MissedMessageGroupCollection : ObservableCollection<MissedMessageGroup>
  {
    public MissedMessageGroup Find(DiabloBaseUser sender)
    {                
      foreach (MissedMessageGroup group in this)
      {
        // Groups made through GetMissedMessageGroup always have a non-null Sender.
        if (group.Sender.Equals(sender)) 
          return group;
      }

      return null;
    }


    public MissedMessageGroup GetMissedMessageGroup(DiabloBaseUser sender)
    {
      // A null sender gets no group, so AddMessage returns false.
      if (sender == null)
        return null;

      MissedMessageGroup group = Find(sender);

      if (group == null)
      {
        group = new MissedMessageGroup(sender);
        this.Add(group);
      }

      return group;
    }

    public bool AddMessage(DiabloBaseUser sender, Message msg)
    {
      MissedMessageGroup group = GetMissedMessageGroup(sender);

      return group != null && group.AddMessage(msg);
    }    
  }
}
