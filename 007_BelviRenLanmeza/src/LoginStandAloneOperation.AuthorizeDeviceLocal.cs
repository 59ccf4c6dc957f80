using System.Threading.Tasks;

namespace BelviRen.Lanmeza
{
    public partial class LoginStandAloneOperation
    {
        /// <summary>
        /// Signs the device in without the messenger and keeps the authorization; a failure
        /// propagates to InternalExecute.
        /// </summary>
        private async Task AuthorizeDeviceLocal()
        {
            this._authorizationHolder.SetAuthorization(await this._authorizationService.AuthorizeDeviceLocal().ConfigureAwait(false));
        }
    }
}
