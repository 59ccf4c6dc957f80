/*
 * Overwrites the network service endpoints in NetworkConfig with values from the client
 * properties, completing synchronously. Each of seven Server.Urls entries is paired with one
 * NetworkConfig field. A key missing from the properties leaves that field's current value in
 * place.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Network.Properties;
using BelviRen.Network.Utils;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
	public class InitServerOperation : BaseAsyncOperation
	{
		private readonly IClientProperties _clientProperties;

		public InitServerOperation(IClientProperties clientProperties)
		{
			_clientProperties = clientProperties;
		}

		protected override Task InternalExecute(CancellationToken token)
		{
			SetServiceUrl(Server.Urls.AuthApi, ref NetworkConfig.AuthorizationServiceUri);
			SetServiceUrl(Server.Urls.GameApi, ref NetworkConfig.GameServiceUri);
			SetServiceUrl(Server.Urls.GiftApi, ref NetworkConfig.GiftServiceUri);
			SetServiceUrl(Server.Urls.InApi, ref NetworkConfig.InappServiceUri);
			SetServiceUrl(Server.Urls.PaymentApi, ref NetworkConfig.PaymentServiceUri);
			SetServiceUrl(Server.Urls.PushApi, ref NetworkConfig.PushServiceUri);
			SetServiceUrl(Server.Urls.GenericEvents, ref NetworkConfig.GenericClientEventsUri);

			return Task.FromResult(NullType.Value);
		}

		/// <summary>
		/// The lookup key is the enum value's description text. Passing the field by ref lets this
		/// one helper assign whichever NetworkConfig field it is given.
		/// </summary>
		private void SetServiceUrl(Server.Urls property, ref string target)
		{
			var propertyKey = property.GetDescription();
			if (_clientProperties.KeyExists(propertyKey))
			{
				target = _clientProperties.Get(propertyKey);
			}
		}
	}
}
