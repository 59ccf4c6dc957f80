/*
 * Drives a two-step tutorial overlay: first it waits for the player to fire, then for enough
 * sideways movement. Update reads the player vehicle and advances the stage. Handlers on the
 * overlay's states tutorial_2 and tutorial_4 also switch stages, and Transition simply waits for
 * them. Create must run before Update, Draw or Destroy.
 */
using System;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Menu;
using Math = System.Math;


namespace BelviRen.Play.Tutorials
{
	class Tutorial
	{
		private Node _node;
		private MenuNodesFactory _menuNodesFactory;
		private bool _done;
		private bool _waitingForFireState;
		/// <summary>
		/// Starts at Fire, the enum's default value.
		/// </summary>
		private Stage _stage;
		private PlayerVehicle _playerVehicle;
		private float _position;
		private float _distance;

		private enum Stage
		{
			Fire,
			Move,
			Transition,
			Done
		}

		public Tutorial()
		{
			
		}

	

		public bool IsDone
		{
			get { return _stage == Stage.Done; }
		}

		public void Update(GameTime time)
		{
			switch (_stage)
			{
				case Stage.Fire:
					// Firing moves to Transition, which sends next to the overlay.
					if (_playerVehicle.Weapon.IsFiring)
					{
						SwitchToStage(Stage.Transition);
					}
					// One handler, subscribed on the first frame of the Fire stage, switches to
					// Move when the state is entered.
					if (!_waitingForFireState)
					{
						var waitForFireState = _node.StateMachine.FindStateById("tutorial_2");
						waitForFireState.Entered += () => SwitchToStage(Stage.Move);
						_waitingForFireState = true;
					}
					break;
				case Stage.Move:
					float position = _playerVehicle.Position.X;
					// Sums absolute sideways travel, not net displacement: moves of 2, -1.5 and 2
					// total 5.5 and pass 5 on the third frame.
					_distance += Math.Abs(position - _position);
					_position = position;
					if (_distance > 5)
					{
						SwitchToStage(Stage.Transition);
						// This handler is subscribed only once, because the stage has already left
						// Move.
						var slideState = _node.StateMachine.FindStateById("tutorial_4");
						slideState.EnterAction.Done += () => SwitchToStage(Stage.Done);
					}
					break;

			}
			// The overlay node advances every frame, whatever the stage.
			_node.Update(time);
		}

		private void SwitchToStage(Stage stage)
		{
			_stage = stage;
			switch (stage)
			{
				case Stage.Transition:
					Next();
					break;
				case Stage.Move:
					// The starting X is recorded so that Move measures only travel after the stage
					// is entered.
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

		private void Next()
		{
			_node.StateMachine.SendEvent(new ParamEvent<string>("next"));
		}
	}
}
