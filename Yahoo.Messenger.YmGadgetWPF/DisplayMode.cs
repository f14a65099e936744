namespace Yahoo.Messenger.YmGadgetWPF
{
    public enum DisplayMode
    {
        /// <summary>
        /// Default value until Loaded runs. UpdateMode never sets it.
        /// </summary>
        Unknown,        
        NotRunning,     // no app running
        Offline,        // app running, signed out of messenger
        Online,         // app running, logged in to messenger without contact chat
        OnlineWithContact // app running, logged in to messenger with contact chat
    }
}
