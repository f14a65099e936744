using System.ServiceModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Hosts the application's services for outside clients (the gadget). YmAppBase starts it on
    /// startup and stops it on exit.
    /// </summary>
    public abstract class ServiceManagerBase
    {
        private ServiceHost _host;

        public ServiceHost Host
        {
            get { return _host; }
            protected set { _host = value; }
        }

        public abstract bool Start();

        /// <summary>
        /// Closes an opened host; a host in any other state is aborted.
        /// </summary>
        public virtual void Stop()
        {
            if (_host == null)
            {
                return;
            }

            try
            {
                if (_host.State == CommunicationState.Opened)
                {
                    _host.Close();
                }
                else
                {
                    _host.Abort();
                }
            }
            catch (System.Exception)
            {
                _host.Abort();
            }
        }
    }
}
