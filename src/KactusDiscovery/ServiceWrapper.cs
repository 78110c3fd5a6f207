using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Builds the session channel of contract T to the application server's service.
	/// </summary>
	public class ServiceWrapper<T>
	{
		/// <summary>
		/// Channel to the service at net.tcp://{address}/{serviceName}.
		/// </summary>
		public T Channel { get; private set; }

		/// <summary>
		/// address is the server's host and port, serviceName the service's name.
		/// </summary>
		public ServiceWrapper(string address, string serviceName)
		{
			var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + address + "/" + serviceName));
			Channel = factory.CreateChannel();
		}
	}
}
