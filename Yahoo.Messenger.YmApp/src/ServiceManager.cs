/*
 * Hosts the app service over a local named pipe. Start creates the ServiceHost on first call, adds
 * the endpoint, and begins an asynchronous open. OnHostOpened completes the open and receives the
 * ServiceManager through the async state.
 */
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Yahoo.Messenger.YmAppServices;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmApp
{
	public class ServiceManager : YmCore.ServiceManagerBase
	{
		public ServiceManager()
		{
		}

		public override bool Start()
		{
			bool result = true;
			if (this.Host == null)
			{
				this.Host = new ServiceHost(typeof(YmAppService));
			}
			if (this.Host != null)
			{
				// The endpoint is added and the open is started only from the Created or Closed
				// state. This keeps a host that is already opening or open from being configured a
				// second time.
				if (this.Host.State == CommunicationState.Closed || this.Host.State == CommunicationState.Created)
				{
					NetNamedPipeBinding binding = new NetNamedPipeBinding();
					this.Host.AddServiceEndpoint("Yahoo.Messenger.YmAppServices.IYmAppService", binding, "net.pipe://localhost/yahoo/messenger/service/app");
					try
					{
						this.Host.BeginOpen(OnHostOpened, this);
					}
					catch (System.Exception)
					{
						// False means only that BeginOpen threw synchronously. Failures during the
						// asynchronous open still return true and are only traced in OnHostOpened.
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Static callback; the owning instance comes from AsyncState, which Start sets to this.
		/// </summary>
		static void OnHostOpened(System.IAsyncResult ar)
		{
			ServiceManager mycallingobj = ar.AsyncState as ServiceManager;
			if (mycallingobj != null)
			{
				try
				{
					mycallingobj.Host.EndOpen(ar);
				}
				catch (System.Exception)
				{
					Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, string.Format("failed to complete socket open operation."));
				}
			}
		}
	}
}
