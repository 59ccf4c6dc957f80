/*
 * Lets client properties override the service URIs held in NetworkConfig. InternalExecute calls
 * SetServiceUrl for each of the six services and passes the NetworkConfig field by ref, so the
 * field can be replaced in place. The work is synchronous and ends with an already-completed task.
 */
using BelviRen.Network;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Services.Properties;
using BelviRen.Utils;
using System.Threading;
using System.Threading.Tasks;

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
            SetServiceUrl(Server.Urls.Authorization, ref NetworkConfig.AuthorizationServiceUri);
            SetServiceUrl(Server.Urls.Game, ref NetworkConfig.GameServiceUri);
            SetServiceUrl(Server.Urls.Gift, ref NetworkConfig.GiftServiceUri);
            SetServiceUrl(Server.Urls.InApp, ref NetworkConfig.InappServiceUri);
            SetServiceUrl(Server.Urls.Payment, ref NetworkConfig.PaymentServiceUri);
            SetServiceUrl(Server.Urls.Push, ref NetworkConfig.PushServiceUri);
            return Task.FromResult(NullType.Value);
        }

        private void SetServiceUrl(Server.Urls property, ref string target)
        {
            var key = property.GetDescription();
            // The property key is the enum value's description. When no such key exists, the field
            // keeps its current URI; when the key exists, its value replaces the field.
            if (_clientProperties.KeyExists(key))
            {
                target = _clientProperties.Get(key);
            }
        }
    }
}
