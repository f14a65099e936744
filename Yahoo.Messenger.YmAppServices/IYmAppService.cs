using System.ServiceModel;
using Yahoo.Messenger.YmDataTransfer;

namespace Yahoo.Messenger.YmAppServices
{
    /// <summary>
    /// This is a duplex contract: a client must supply an IYmAppServiceCallback, as the gadget does
    /// through its DuplexChannelFactory.
    /// </summary>
    [ServiceContract(
       Namespace = "http://Yahoo.Messenger.YmAppServices",
       CallbackContract = typeof(IYmAppServiceCallback))]
    public interface IYmAppService
    {
        // this operation establishes a two - way channel with the 
        // callback object
        [OperationContract]
        void Connect();
        [OperationContract]
        void Disconnect();

        // this operation checks whether service is alive
        [OperationContract]
        void Ping();

        // this op gets called at startup by any clients to report 
        // who's logged in
        [OperationContract]
        BuddyDataObject GetCurrentUser();

        /// <summary>
        /// Takes the unique user id, as stored in the gadget settings.
        /// </summary>
        [OperationContract]
        BuddyDataObject GetBuddy(string uuid);

        /// <summary>
        /// After registering an id, its changes arrive through BuddyPropertyChanged. The gadget
        /// registers the user and the pinned contact.
        /// </summary>
        [OperationContract]
        void RegisterForBuddyEvents(string uuid);
        [OperationContract]
        void UnregisterForBuddyEvents(string uuid);

        /// execute's app command with passed in name and optional param
        [OperationContract]
        void ExecuteCommand(string commandName, object commandParameter);

    }

    /// <summary>
    /// Every callback is one-way, so the service does not wait for the gadget's handler.
    /// </summary>
    [ServiceContract(Namespace = "http://Yahoo.Messenger.YmAppServices")]
    public interface IYmAppServiceCallback
    {
        /// service calls this with buddy data when gadget requests user info
        [OperationContract(IsOneWay = true)]
        void SetCurrentUser(BuddyDataObject info);

        /// service calls this with buddy data when gadget requests user info
        [OperationContract(IsOneWay = true)]
        void SetBuddy(BuddyDataObject buddyInfo);

        [OperationContract(IsOneWay = true)]
        void BuddyPropertyChanged(BuddyPropertyChangedDataEventArgs args);

    }
}
