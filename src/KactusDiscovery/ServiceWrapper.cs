using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Builds the session channel of contract T to the application server's service.
	/// </summary>
	public class ServiceWrapper<T>
	{
		/// <summary>
		/// Channel to the service at net.tcp://{valueA}/{valueB}.
		/// </summary>
		public T Channel { get; private set; }

		/// <summary>
		/// valueA is the server's host and port, valueB the service's name.
		/// </summary>
		public ServiceWrapper(string valueA, string valueB)
		{
			var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
			Channel = factory.CreateChannel();
		}
	}
}
