/*
 * Drives the in-race tutorial overlay through stages based on what the player does. Update checks
 * the current stage each frame and always updates the node, whose state machine plays the steps.
 * "next" events advance that state machine, and callbacks on its "tutorial_2" and "tutorial_4"
 * states move the stage forward. Create must run before Update, Draw or Destroy.
 */
using System;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;

namespace BelviRen.Play.Tutorials
{
	class Tutorial
	{
		Node _node;
		MenuNodesFactory _menuNodesFactory;
		private bool _done;
		private bool _waitingForFireState;

		enum Stage
		{
			Fire,
			Move,
			Transition,
			Done
		}

		private Stage _stage = Stage.Fire;
		private PlayerVehicle _playerVehicle;
		private float _position;
		private float _distance;

		public bool IsDone => _stage == Stage.Done;

		/// <summary>
		/// Transition is a waiting stage; only the state machine callbacks move the tutorial out of
		/// it.
		/// </summary>
		public void Update(GameTime time)
		{
			switch (_stage) 
			{
				case Stage.Fire:
				{
					if (_playerVehicle.Weapon.IsFiring)
					{
						SwitchToStage(Stage.Transition);
					}
					// The Entered handler is attached once, guarded by the flag, so the Move stage
					// begins when the overlay enters tutorial_2.
					if (!_waitingForFireState)
					{
						var stateFire = _node.StateMachine.FindStateById("tutorial_2");
						stateFire.Entered += () =>
						{
							SwitchToStage(Stage.Move);
						};
						_waitingForFireState = true;
					}
					break;
				}
				case Stage.Move:
				{
					var pos = _playerVehicle.Position.X;
					// Counts total horizontal travel in either direction. Positions 1.0, 3.5, 0.5
					// add 2.5 and then 3.0, passing 5 on the second step.
					_distance += Math.Abs(pos - _position);
					_position = pos;
					if (_distance > 5)
					{
						// Switching to Transition first ends the Move stage, so this block runs
						// once and the Done handler is attached once.
						SwitchToStage(Stage.Transition);
						var stateFire = _node.StateMachine.FindStateById("tutorial_4");
						stateFire.EnterAction.Done += () =>
						{
							SwitchToStage(Stage.Done);
						};
					}
					break;
				}
			}
			_node.Update(time);
		}

		/// <summary>
		/// Entering Move resets the baseline, so only travel after the switch counts.
		/// </summary>
		private void SwitchToStage(Stage stage)
		{
			_stage = stage;
			switch (stage)
			{
				case Stage.Transition:
					Next();
					break;
				case Stage.Move:
					_position = _playerVehicle.Position.X;
					break;
			}
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			_node.Draw(time, batcher);
		}

		public void Create(MenuNodesFactory menuFactory, PlayerVehicle playerVehicle)
		{
			_menuNodesFactory = menuFactory;
			_playerVehicle = playerVehicle;
			_node = menuFactory.CreateTutorialNode();
		}

		public void Destroy()
		{
			_menuNodesFactory.DestroyTutorialNode(_node);
		}

		void Next()
		{
			_node.StateMachine.SendEvent(new ParamEvent<string>("next"));
		}
	}
}
