/*
 * Runs a gas station panel with four fixed booster buttons. Each button is sold either through a
 * per-booster free counter in the profile, or for coins, or for gems, as decided by the price tier
 * for the current RestoresCount. InitializeControls settles each button's payment type and cost
 * once, subscribes stored click delegates and shows the prices. Each click pays and marks the
 * button "selected", or refunds and returns it to its idle state. After every click the labels are
 * rewritten and buttons are disabled or re-enabled against the configured selection limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Utils;

namespace BelviRen.Play.Hud.GasStation
{
	public class GasStationScreen : GasStationScreenBase
	{
		private ButtonNode[] _buttons;
		/// <summary>
		/// Index-aligned with _buttonNames and with the base's Boosters array: index 2 is the
		/// magnet price label, the magnet button and Booster.Type.MegaMagnet.
		/// </summary>
		private readonly string[] _texts = new[]
		{
			"priceExtraKill",
			"priceFirePower",
			"priceMagnet",
			"priceNitro",
		};

		private readonly string[] _buttonNames = new[]
		{
			"btnExtraKill",
			"btnFirePower",
			"btnMegaMagnet",
			"btnSuperNitro",
		};

		private Action[] _buttonActions;
		/// <summary>
		/// Per-button id of the idle state ("up" or "up2"), filled by SetNodeState and compared
		/// with the active state on click.
		/// </summary>
		private string[] _upStateNames;
		/// <summary>
		/// Number of buttons currently bought; raised on a successful payment, lowered on refund.
		/// </summary>
		private int _selectedButtons;

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.GetGasStationNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyGasStationNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			_upStateNames = new string[_buttonNames.Length];
			UpdateItemsCost();
			_buttons = new ButtonNode[_buttonNames.Length];
			_buttonActions = new Action[_buttonNames.Length];
			// A new dictionary on each initialization, so purchases from an earlier showing of the
			// screen are not carried over.
			PurchasedBoosters = new Dictionary<Booster.Type, BoostersCurrency>();
			for (var i = 0; i < _buttonNames.Length; i++)
			{
				var name = _buttonNames[i];
				var buttonNode = node.FindById<ButtonNode>(name);
				// The loop variable is shared across iterations, so a copy is captured to give
				// each lambda its own index.
				var index = i;
				var type = GetButtonType(i);
				SetNodeState(i, type, buttonNode);
				// Type and cost are fixed here for this showing of the screen and kept by the
				// delegate, so a refund returns exactly what that button charged.
				var cost = GetCost(i, type);
				Action action = () => OnButtonClicked(index, cost, type, buttonNode);
				_buttons[i] = buttonNode;
				// The delegate instance is stored so DeinitializeControls can remove the same one;
				// a new lambda would not match and would stay subscribed.
				_buttonActions[i] = action;
				buttonNode.Clicked += action;
			}

			base.InitializeControls(node);
		}
			
		private enum ButtonType
		{
			Gems,
			Coins,
			Free,
		}

		/// <summary>
		/// Requires the tier to price a button in exactly one currency, with no negative amount,
		/// and throws otherwise; a positive free count then wins over that price. Example: coins
		/// 500 and gems 0 with free count 0 give Coins, with free count 2 give Free, and coins 0
		/// with gems 0 throws even when free uses remain.
		/// </summary>
		private ButtonType GetButtonType(int buttonIndex)
		{
			var freeCount = GetFreeCount(buttonIndex);
			var coins = CurrenciesConfig.GetGasStationBoosterCost(RestoresCount).Coins[buttonIndex];
			var gems = CurrenciesConfig.GetGasStationBoosterCost(RestoresCount).Gems[buttonIndex];
			if (coins == 0 && gems == 0)
			{
				throw new NotSupportedException(string.Format("The configuration for gas station number {0}, button number {1} is not supported. You are trying to sell booster for free.", RestoresCount, buttonIndex));
			}

			if (coins != 0 && gems != 0)
			{
				throw new NotSupportedException(string.Format("The configuration for gas station number {0}, button number {1} is not supported. You are trying to sell booster for both gems and coins.", RestoresCount, buttonIndex));
			}

			if (coins < 0 || gems < 0)
			{
				throw new NotSupportedException(string.Format("The configuration for gas station number {0}, button number {1} is not supported. You are trying to sell booster for negative price.", RestoresCount, buttonIndex));
			}

			if (freeCount > 0)
			{
				return ButtonType.Free;
			}

			if (coins != 0 && gems == 0)
			{
				return ButtonType.Coins;
			}

			return ButtonType.Gems;
		}

		/// <summary>
		/// Maps the button name to its profile free counter; a name outside the four known ones
		/// throws.
		/// </summary>
		private int GetFreeCount(int buttonIndex)
		{
			var buttonName = _buttonNames[buttonIndex];
			switch (buttonName)
			{
				case "btnExtraKill":
					return UserInfoHolder.Profile.FreeExtraKillScore;
				case "btnFirePower":
					return UserInfoHolder.Profile.FreeFirePower;
				case "btnMegaMagnet":
					return UserInfoHolder.Profile.FreeMegaMagnet;
				case "btnSuperNitro":
					return UserInfoHolder.Profile.FreeSuperNitro;
				default:
					throw new NotSupportedException(string.Format("The following button name is not supported: {0}", buttonName));
			}
		}

		/// <summary>
		/// Coin buttons switch the icon child to "coin" and idle in "up"; free buttons idle in the
		/// separate "up2" state and show the remaining free count; gem buttons idle in "up".
		/// </summary>
		private void SetNodeState(int buttonIndex, ButtonType type, ButtonNode node)
		{
			switch (type)
			{
				case ButtonType.Coins:
					var diamond = node.FindById<Node>("diamondCoin");
					diamond.StateMachine.SendEvent(new ParamEvent<string>("coin"));
					_upStateNames[buttonIndex] = "up";
					break;
				case ButtonType.Free:
					_upStateNames[buttonIndex] = "up2";
					node.StateMachine.SendEvent(new ParamEvent<string>(_upStateNames[buttonIndex]));
					var feePrice = node.FindById<TextRendererNode>("feePrice");

					feePrice.Text = GetFreeCount(buttonIndex).ToCommaSeparatedString();
					break;
				default:
					_upStateNames[buttonIndex] = "up";
					break;
			}
		}

		/// <summary>
		/// Free buttons cost 0, because their payment goes through the profile free counters
		/// instead of a currency.
		/// </summary>
		private int GetCost(int buttonIndex, ButtonType buttonType)
		{
			switch (buttonType)
			{
			case ButtonType.Gems:
				return CurrenciesConfig.GetGasStationBoosterCost(RestoresCount).Gems[buttonIndex];
			case ButtonType.Coins:
				return CurrenciesConfig.GetGasStationBoosterCost(RestoresCount).Coins[buttonIndex];
			case ButtonType.Free:
				return 0;
			default:
				throw new ArgumentException(string.Format("This button type is not supported: {0}", buttonType));
			}
		}

		protected override void DeinitializeControls(Node node)
		{
			base.DeinitializeControls(node);
			// Removes the stored delegates, which are index-aligned with _buttons.
			for (var i = 0; i < _buttons.Length; i++)
			{
				var button = _buttons[i];
				var action = _buttonActions[i];
				button.Clicked -= action;
			}
		}

		private void OnButtonClicked(int index, int cost, ButtonType type, Node node)
		{
			var currentState = node.StateMachine.GetActiveStates().First();
			// "dis" is the state set when the selection limit is reached; clicks on it do nothing.
			if (currentState.Id == "dis")
			{
				return;
			}

			// A click in the idle state buys; any other active state means the button is bought,
			// and the click undoes the purchase.
			if (currentState.Id == _upStateNames[index])
			{
				// try to pay for item
				if (Pay(type, index, cost))
				{
					// Only a successful payment selects; when the profile refuses the coins or
					// gems, the button stays idle and nothing is recorded.
					_selectedButtons++;
					// Deselecting removes this key again, so a later selection can add it without
					// a duplicate-key exception.
					PurchasedBoosters.Add(Boosters[index], GetBoostersCurrency(type));
					node.StateMachine.SendEvent(new ParamEvent<string>("selected"));
				}
			}
			else
			{
				// Undoes the purchase with the captured type and cost, then sends the button back
				// to its own idle state.
				_selectedButtons--;
				Refund(type, index, cost);
				PurchasedBoosters.Remove(Boosters[index]);
				node.StateMachine.SendEvent(new ParamEvent<string>(_upStateNames[index]));
			}

			// Labels and enabled states are refreshed after every click, whether it bought,
			// refunded or failed to pay.
			UpdateItemsCost();
			HandleSelectedButtons();
		}

		private BoostersCurrency GetBoostersCurrency(ButtonType type)
		{
			switch (type)
			{
			case ButtonType.Gems:
				return BoostersCurrency.Gems;
			case ButtonType.Coins:
				return BoostersCurrency.Coins;
			case ButtonType.Free:
				return BoostersCurrency.Free;
			default:
				return BoostersCurrency.None;
			}
		}
			
		/// <summary>
		/// Free always succeeds and spends one free use; coins and gems succeed only when the
		/// profile reports the payment went through.
		/// </summary>
		private bool Pay(ButtonType type, int buttonIndex, int cost)
		{
			switch (type)
			{
				case ButtonType.Free:
					PayFreeCount(buttonIndex);
					return true;
				case ButtonType.Gems:
					return UserInfoHolder.Profile.PayGems(cost);
				case ButtonType.Coins:
					return UserInfoHolder.Profile.PayCoins(cost);
				default:
					throw new NotSupportedException(string.Format("The following button type is not supported: {0}", type));
			}
		}

		/// <summary>
		/// Names outside the four known ones change nothing.
		/// </summary>
		private void PayFreeCount(int buttonIndex)
		{
			var buttonName = _buttonNames[buttonIndex];
			switch (buttonName)
			{
				case "btnExtraKill":
					UserInfoHolder.Profile.FreeExtraKillScore--;
					break;
				case "btnFirePower":
					UserInfoHolder.Profile.FreeFirePower--;
					break;
				case "btnMegaMagnet":
					UserInfoHolder.Profile.FreeMegaMagnet--;
					break;
				case "btnSuperNitro":
					UserInfoHolder.Profile.FreeSuperNitro--;
					break;
			}
		}

		/// <summary>
		/// Mirror of Pay: a free use is given back, and coins or gems are credited with the same
		/// amount.
		/// </summary>
		private void Refund(ButtonType type, int buttonIndex, int cost)
		{
			switch (type)
			{
				case ButtonType.Free:
					RefundFreeCount(buttonIndex);
					break;
				case ButtonType.Gems:
					UserInfoHolder.Profile.AddGems(cost, true);
					break;
				case ButtonType.Coins:
					UserInfoHolder.Profile.AddCoins(cost);
					break;
			}
		}

		private void RefundFreeCount(int buttonIndex)
		{
			var buttonName = _buttonNames[buttonIndex];
			switch (buttonName)
			{
				case "btnExtraKill":
					UserInfoHolder.Profile.FreeExtraKillScore++;
					break;
				case "btnFirePower":
					UserInfoHolder.Profile.FreeFirePower++;
					break;
				case "btnMegaMagnet":
					UserInfoHolder.Profile.FreeMegaMagnet++;
					break;
				case "btnSuperNitro":
					UserInfoHolder.Profile.FreeSuperNitro++;
					break;
			}
		}

		private void HandleSelectedButtons()
		{
			// Example: with a maximum of 2, the second purchase moves every button still in "up"
			// to "dis", and deselecting one moves them back. Buttons idling in "up2" match neither
			// switch.
			if (_selectedButtons >= CurrenciesConfig.GasStationMaxSelectedItems)
			{
				SwitchButtonStates("up", "dis");
			}
			else
			{
				SwitchButtonStates("dis", "up");
			}
		}

		protected override void OnCloseClicked()
		{
			// Taken at the current RestoresCount before the base increments it, so analytics
			// report the tier the player was charged at.
			BoosterPrice = CurrenciesConfig.GetGasStationBoosterCost(RestoresCount);
			base.OnCloseClicked();
		}

		private void SwitchButtonStates(string from, string to)
		{
			foreach (var button in _buttons)
			{
				var currentState = button.StateMachine.GetActiveStates().First();
				if (currentState.Id == from)
				{
					button.StateMachine.SendEvent(new ParamEvent<string>(to));
				}
			}
		}

		/// <summary>
		/// Rewrites every price label from what GetButtonType and GetCost give now; a button
		/// counted as free shows 0.
		/// </summary>
		private void UpdateItemsCost()
		{
			for (var i = 0; i < _texts.Length; i++)
			{
				var originalType = GetButtonType(i);
				var cost = GetCost(i, originalType);
				var text = _node.FindById<TextRendererNode>(_texts[i]);
				text.EditedLine.Text = cost.ToCommaSeparatedString();
			}
		}
	}
}
