using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
	public partial class LoginStandAloneOperation : BaseAsyncOperation
	{
		private readonly IAuthorizationHolder _authorizationHolder;

		private readonly IAuthorizationService _authorizationService;

		private readonly IScoreBoardHolder _scoreBoardHolder;

		public LoginStandAloneOperation(IAuthorizationService authorizationService, IAuthorizationHolder authorizationHolder, IScoreBoardHolder scoreBoardHolder)
		{
			this._authorizationService = authorizationService;
			this._authorizationHolder = authorizationHolder;
			this._scoreBoardHolder = scoreBoardHolder;
		}

		/// <summary>
		/// Order matters: the stored key and Lanmeza token are cleared before the local device login,
		/// and friends are cleared only once it has completed. If that login throws, the old
		/// friends list stays in place.
		/// </summary>
		protected async override Task InternalExecute(CancellationToken token)
		{
			this._authorizationHolder.RemoveAuthorizationKey();
			this._authorizationHolder.SetLanmezaToken(null);
			await this.AuthorizeDeviceLocal();
			this._scoreBoardHolder.SetFriends(null);
		}
	}
}
