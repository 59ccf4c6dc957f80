using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Social.Operations
{
    public class InitSettingsOperation : BaseAsyncOperation
    {
        private readonly IAppSettings _settings;

        public InitSettingsOperation(IAppSettings settings)
        {
            _settings = settings;
        }

        protected override Task InternalExecute(CancellationToken token)
        {
            _settings.Init();
            return Task.FromResult(NullType.Value);
        }

    }
}
