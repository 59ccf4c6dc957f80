/*
 * Toast for a received daily reward that switches its picture between coins and gems and shows the
 * amount.
 */
namespace BelviRen.Common.Toasts
{
	using Pulse.Scene;

	class DailyReceivedToast : Toast
	{
		readonly int _coinsCount;
		readonly bool _isCoins;

		public DailyReceivedToast(int coinsCount, bool isCoins) : base(Type.DailyReceived)
		{
			_coinsCount = coinsCount;
			_isCoins = isCoins;
		}

		public override void Apply(Node node, AvatarHelper avatar)
		{
			base.Apply(node, avatar);
			var coinsText = node.FindById<TextRendererNode>("coins");
			var resultPicture = node.FindById<Node>("resultPicture");

			// The picture's state machine gets a "coins" or "gems" event, chosen by _isCoins.
			resultPicture.StateMachine.SendEvent
			(
				new Pulse.Events.ParamEvent<string>(_isCoins ? "coins" : "gems")
			);

			// Plain ToString, with no comma formatting.
			coinsText.EditedLine.Text = _coinsCount.ToString();

		}
	}
}
