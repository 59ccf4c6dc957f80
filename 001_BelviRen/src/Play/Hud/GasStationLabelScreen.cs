/*
 * HUD panel for a gas station label that forwards two signals. A click on its "btnGasStation"
 * button raises BtnGasStationPressed, and completion of the "countDown" state's enter action
 * raises GasStationLabelClosed. The node is created and destroyed through the menu factory's gas
 * station label methods.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics;
using Pulse.Localization;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Social.Data;
using BelviRen.Utils;

namespace BelviRen.Play.Hud
{
	class GasStationLabelScreen : HudSubPanel
	{
		/// <summary>
		/// Initialized with empty handlers so they can be raised without a null check.
		/// </summary>
		public event Action GasStationLabelClosed = () => {};
		public event Action BtnGasStationPressed = () => {};

		AbstractState _countDownState;
		ButtonNode _btnGasStation;

		public void Create(MenuNodesFactory menuNodesFactory)
		{
			// Passes null as the second argument to the base Create.
			Create(menuNodesFactory, null);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.GetGasStationLabelNode();
		}
		
		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyGasStationLabelNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);

			_btnGasStation = node.FindById<ButtonNode>("btnGasStation");
			_countDownState = node.StateMachine.FindStateById("countDown");

			_btnGasStation.Clicked += OnBtnGasStationPressed;
			_countDownState.EnterAction.Done += OnGasStationLabelClosed;
		}

		protected override void DeinitializeControls(Node node)
		{
			base.DeinitializeControls(node);

			_btnGasStation.Clicked -= OnBtnGasStationPressed;
			// Unsubscribes exactly the handlers InitializeControls subscribed, so the node carries
			// no stale handlers.
			_countDownState.EnterAction.Done -= OnGasStationLabelClosed;
		}

		void OnBtnGasStationPressed()
		{
			BtnGasStationPressed();
		}

		void OnGasStationLabelClosed()
		{
			GasStationLabelClosed();
		}
	}
}
