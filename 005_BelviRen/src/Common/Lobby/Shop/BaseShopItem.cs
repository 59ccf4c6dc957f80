/*
 * Shows one shop entry whose background can slide open to reveal details. The view finds its child
 * nodes by id once. SetData pushes the model's price, progress, buy availability and currency into
 * those nodes as state-machine events. A release inside the item toggles the open or close
 * animation and clears AnimFinished. While that flag is clear, each SetData call resizes the item
 * to follow the scroll button.
 */
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Scene;
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Common.MVC;
using System.Resources;
using BelviRen.Utils;

namespace BelviRen.Common.Lobby.Shop
{
	public class BaseShopItemModel: IconModelBase
	{
		public bool IsOpened { get; set; }
		public Vector2D StartOffset = Vector2D.Zero;
		public string Price { get; set; }
		public int ProgressValue { get; set; }
		public int ProgressMaxValue { get; set; }
		public bool BuyDisable { get; set; }
		public bool Dimond { get; set; }
		/// <summary>
		/// Cleared when a toggle starts and set again by SetData once the animation settles;
		/// touches are ignored while it is false.
		/// </summary>
		public bool AnimFinished = true;
		public BaseShopItemModel(string id) : base(id)
		{

		}
	}

	public class BaseShopItemView : Node, IScrollItem<IconModelBase>, IScrollItem
	{
		private Node _animBg;
		protected Node _root;
		protected ProgressBarNode _progress;
		private Vector2D _delta = Vector2D.Zero;
		protected readonly Node[] _views = new Node[1];
		protected ButtonNode _buyBtn;
		private Node _textStates;
		protected TextRendererNode _price;
		private Node _scrolBtn;
		public event EventHandler<string> BuyClicked;
		public event Action<string> DetailsOpened = (a)=> { };

		public event Action<string> DetailsFailed = (a)=> { };

		protected BaseShopItemModel _model;
		private Vector2D _animBtnInitialPosition;
		protected Node _controlObject;
		private Node _diamondCoin;
		private float _btnStart;
		private float _rootHeight;

		public BaseShopItemView(Node root) : base(root.Game, root.ContentManager)
		{
			_root = root;

			_progress = root.FindById<ProgressBarNode>("progress");
			_textStates = root.FindById<Node>("textStates");
			_animBg = _root.FindById<Node>("animBg");
			_scrolBtn = _animBg.FindById<Node>("scrollBtn");

			_animBtnInitialPosition = _scrolBtn.TransformModel.Position;
			root.TouchableArea = new Rectangle(0, 0, root.BoundingRect.Width, root.BoundingRect.Height);

			_buyBtn = _root.FindById<ButtonNode>("buyBtn");

			_price = _buyBtn.FindById<TextRendererNode>("price");

			_controlObject = _root.FindById<Node>("control");
			_diamondCoin = _root.FindById<Node>("diamondCoin");

			_buyBtn.Clicked += BuyBtnClicked;
			// Every touch on the item is forwarded; ScrolBtnClicked keeps only release events.
			_root.TouchEvent += (node, e) =>
				{
					ScrolBtnClicked(e);
				};
		}

		private void BuyBtnClicked()
		{
			OnBuyClick (Id);
		}

		public virtual void SetData(IconModelBase model)
		{
			// Any other model type leaves _model null and the call changes nothing.
			_model = model as BaseShopItemModel;

			if (_model!=null)
			{
				if (_model.Price!=null)
					_price.EditedLine.Text = _model.Price;
				else
					_price.EditedLine.Text = string.Empty;

				if(_progress!=null)
					_progress.Numeric.SetValues(0, _model.ProgressValue, _model.ProgressMaxValue);

				// Touchability changes together with the state event, so the button only accepts
				// presses when BuyDisable is false.
				if(_model.BuyDisable)
				{
					_buyBtn.IsTouchable = false;
					_buyBtn.StateMachine.SendEvent(new ParamEvent<string>("dis1"));
				}
				else
				{
					_buyBtn.IsTouchable = true;
					_buyBtn.StateMachine.SendEvent(new ParamEvent<string>("up1"));
				}

				// The text state is keyed by the model id, with an _unlock suffix for coin items:
				// id X selects X_unlock.
				if (_model.Dimond) 
				{
					_diamondCoin.StateMachine.SendEvent(new ParamEvent<string> ("diamond"));
					_textStates.StateMachine.SendEvent (new ParamEvent<string>(model.Id));
				}
				else
				{
					_diamondCoin.StateMachine.SendEvent(new ParamEvent<string> ("coins"));
					_textStates.StateMachine.SendEvent (new ParamEvent<string>(model.Id + "_unlock"));
				}

				// Distance the scroll button moved since the previous SetData call, which stores
				// its position below.
				Vector2D delta = _scrolBtn.TransformModel.Position - _animBtnInitialPosition;

				if(!(_model.AnimFinished))
				{
					// New height is the height at toggle time plus the button's move since then,
					// e.g. 100 + (50 - 20) = 130 when the button started at Y 20 and is now at 50.
					Rectangle bound = new Rectangle(0, 0, _root.BoundingRect.Size.Width + (int)Math.Round(delta.X),
						(int)Math.Round(_rootHeight + _scrolBtn.TransformModel.Position.Y - _btnStart));
					// Finished only when the active background state's enter action is done and
					// this step no longer changes the height.
					_model.AnimFinished = _animBg.StateMachine.GetActiveStates().First().EnterAction.IsDone && _root.BoundingRect.Height == bound.Height;
					_root.BoundingRect = bound;
					_model.StartOffset = new Vector2D(_scrolBtn.TransformModel.WorldPosition.X, _scrolBtn.TransformModel.WorldPosition.Y);
					_root.TouchableArea = _root.BoundingRect;
				}
				else
				{
					// After the animation, the item is shifted vertically by the move recorded on
					// the previous call.
					_root.TransformModel.Position = new Vector2D(_root.TransformModel.Position.X, _root.TransformModel.Position.Y + _delta.Y);
				}

				_animBtnInitialPosition = _scrolBtn.TransformModel.Position;
				_delta = delta;
			}
		}

		protected virtual void OnBuyClick(string id)
		{
			var model = _model;
			if (BuyClicked!=null && model!=null)
				BuyClicked(this, _model.Id);
		}

		private void ScrolBtnClicked(AbstractTouchEvent e)
		{
			var up = e as UpEvent;
			if (up != null && _model.AnimFinished)
			{
				// Converts the release point to coordinates relative to this view so it can be
				// tested against the root's touch area.
				var pos = new Vector2D(up.UpTouch.Location .X, up.UpTouch.Location.Y) - TransformModel.WorldPosition;

				var contain = _root.TouchableArea.Contains(new Point((int)pos.X, (int)pos.Y));
				if (!contain)
					return;

				// Height and button Y at toggle time; SetData measures the resize from these.
				_btnStart = _scrolBtn.TransformModel.Position.Y;
				_rootHeight = _root.BoundingRect.Height;

				_model.AnimFinished = false;
				SoundsCommon.PlayButtonClick();
				var animState = _animBg.StateMachine.GetActiveStates().First().Id;
				// Only the close_statick background state opens the details; any other active
				// state closes them.
				if (animState == "close_statick")
				{
                    // If opening throws, DetailsFailed is raised and the exception is rethrown.
                    try
                    {
                        _model.IsOpened = true;
                        _animBg.StateMachine.SendEvent(new ParamEvent<string>("open"));
                        _scrolBtn.StateMachine.SendEvent(new ParamEvent<string>("down"));
                        DetailsOpened(_model.Id);
                    }
                    catch
                    {
                        DetailsFailed(_model.Id);
                        throw;
                    }
				}
				else
				{
					_model.IsOpened = false;
					_animBg.StateMachine.SendEvent (new ParamEvent<string> ("close_anim"));
					_scrolBtn.StateMachine.SendEvent (new ParamEvent<string> ("up"));
				}
			}
		}

		public Size ItemSize
		{
			get
			{ 
				return _root.BoundingRect.Size; 
			}
		}

		/// <summary>
		/// The single slot is filled by a subclass; BoosterItemView puts itself there.
		/// </summary>
		public IReadOnlyList<Node> Views
		{
			get
			{
				return _views;
			}
		}
	}
}
