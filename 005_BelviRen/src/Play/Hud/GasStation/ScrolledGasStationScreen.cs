/*
 * Builds the scrolling gas station: a masked table view with a scroll bar and one row per entry in
 * States. Each row holds that booster's gem and coin prices for the current tier and its remaining
 * free count. Rows carry their own selection and currency. On close, the selected rows become
 * PurchasedBoosters entries and free picks spend one free use before the base class reports and
 * finishes. While any row's animation is unfinished, Update keeps scrolling so that row is in
 * view.
 */
using System;
using System.Linq;
using Pulse;
using Pulse.Components;
using Pulse.Scene;
using BelviRen.Common.Portable.Play.Hud.GasStation;
using BelviRen.Common.CachedTable;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Play.Boosters;

namespace BelviRen.Play.Hud.GasStation
{
	public class ScrolledGasStationScreen : GasStationScreenBase
	{
		/// <summary>
		/// Must match the order of the base's Boosters array: a state's index here picks both its
		/// booster type and its price slot, e.g. "Magnet" is 2, giving MegaMagnet.
		/// </summary>
		public static readonly string[] States = new[]
		{
			"DoubleScore",
			"FirePower",
			"Magnet",
			"Nitro"
		};

		private TableViewNode _tableView;
		private Node _itemViewHolder;
		private Node _tableHolder;
		private GasStationScrollModel _gasStationModel;
		private CurrenciesConfig.GasStationBoosterPrice _price;
		private ScrollBarNode _scrollBar;

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.GetScrolledGasStationNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyScrolledGasStationNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			// Must run first, because CreateGasStationModel reads _price.
			UpdateItemsCost();
			_itemViewHolder = _node.FindById<Node>("boosterHold");
			_tableHolder = _node.FindById<Node>("holder");
			// The holder gets the item holder's height times the number of states, e.g. 120 gives
			// 480, so every row fits in the content.
			var size = new Size(_tableHolder.BoundingRect.Width, _itemViewHolder.BoundingRect.Height * States.Count());
			_tableHolder.BoundingRect = new Rectangle(size);
			_tableView = new TableViewNode(((GameComponent)node).Game)
			{
				BoundingRect = new Rectangle(0, 0, _tableHolder.BoundingRect.Width, _tableHolder.BoundingRect.Height)
			};
			var holder = node.FindById<Node>("scrollHolder");
			var mask = node.FindById<MaskModelNode>("mask0");
			holder.BoundingRect = new Rectangle(0, 0, holder.BoundingRect.Width, _tableHolder.BoundingRect.Height);
			_scrollBar = _menuNodesFactory.CreateScrollBarNode(node);
			// The scroll bar takes the mask's effect and is placed in the scroll holder, whose
			// height was just matched to the table.
			_scrollBar.Effect = mask.Effect;
			_scrollBar.Style = ScrollBarStyle.DependsContent;
			holder.AddChild(_scrollBar);
			var models = States.Select(CreateGasStationModel).ToList();
			var factory = new StaticItemViewCreator<GasStationItemView>(CreateGasStationItemView);
			var binding = new StaticDataViewBinding<GasStationModel, GasStationItemView>(factory);
			_gasStationModel = new GasStationScrollModel();
			_gasStationModel.SetData(models);
			_tableView.DataModel = _gasStationModel;
			_tableView.Binding = binding;
			_tableView.VerticalBar = _scrollBar;
			_itemViewHolder.AddChild(_tableView);

			base.InitializeControls(node);
		}

		private GasStationModel CreateGasStationModel(string state)
		{
			var index = GetBoosterIndexFromState(state);
			var gems = _price.Gems[index];
			var coins = _price.Coins[index];
			var freeCount = GetFreeCount(state);
			return new GasStationModel(gems, coins, state, freeCount);
		}

		/// <summary>
		/// Unknown states throw here, while PayFreeCount ignores them.
		/// </summary>
		private int GetFreeCount(string state)
		{
			var buttonName = state;
			switch (buttonName)
			{
				case "DoubleScore":
					return UserInfoHolder.Profile.FreeExtraKillScore;
				case "FirePower":
					return UserInfoHolder.Profile.FreeFirePower;
				case "Magnet":
					return UserInfoHolder.Profile.FreeMegaMagnet;
				case "Nitro":
					return UserInfoHolder.Profile.FreeSuperNitro;
				default:
					throw new ArgumentException("This state is not supported.");
			}
		}

		private GasStationItemView CreateGasStationItemView()
		{
			Node node = _menuNodesFactory.CreateGasStationItemView();
			var view = new GasStationItemView(node, UserInfoHolder);
			return view;
		}

		public override void Update(GameTime time)
		{
			base.Update(time);
			var models = _gasStationModel.Models;
			if (models.Any(x => !x.AnimFinished))
			{
				foreach (var model in models)
				{
					if (!model.AnimFinished)
					{
						ScrollToItem(model);
					}

					_tableView.DataModel = _gasStationModel;
				}
			}
		}

		private void ScrollToItem(GasStationModel model)
		{
			// pos is the table's bottom edge in world Y. Example: top at 100 and height 300 give
			// 400; a row starting at 450 with content offset Y 20 makes ScrollBy.Y 70, and -70 is
			// passed to Move.
			var pos = _tableView.TransformModel.WorldPosition.Y + _tableView.BoundingRect.Height;
			if (model.StartOffset.Y > pos)
			{
				var ScrollBy = _tableView.ContentOffset + new Vector2D(0, model.StartOffset.Y - pos);
				_tableView.ScrollBehaviour.Move(new Vector2D(0, -ScrollBy.Y));
			}
			// When the offset has passed content height minus view height, the table is moved to
			// that last position.
			if (_tableView.ContentOffset.Y > _tableView.ContentSize.Height - _tableView.BoundingRect.Height)
			{
				_tableView.ScrollBehaviour.Move(new Vector2D(0,
					-(_tableView.ContentSize.Height - _tableView.BoundingRect.Height)));
			}
		}

		protected override void OnCloseClicked()
		{
			foreach (var model in _gasStationModel.Models)
			{
				if (model.Selected)
				{
					// Only free picks change the profile here.
					PurchasedBoosters.Add(GetBoosterTypeFromState(model.State), model.BoughtForCurrency);
					if (model.BoughtForCurrency == BoostersCurrency.Free)
					{
						PayFreeCount(model.State);
					}
				}
			}

			// Pairs analytics prices with the tier the rows were built from, before the base
			// raises RestoresCount.
			BoosterPrice = _price;
			UpdateItemsCost();
			base.OnCloseClicked();
		}

		private Booster.Type GetBoosterTypeFromState(string state)
		{
			return Boosters[GetBoosterIndexFromState(state)];
		}

		private int GetBoosterIndexFromState(string state)
		{
			// An unknown state gives -1, which makes the array lookups that use it throw.
			return Array.IndexOf(States, state);
		}

		private void PayFreeCount(string state)
		{
			var buttonName = state;
			switch (buttonName)
			{
				case "DoubleScore":
					UserInfoHolder.Profile.FreeExtraKillScore--;
					break;
				case "FirePower":
					UserInfoHolder.Profile.FreeFirePower--;
					break;
				case "Magnet":
					UserInfoHolder.Profile.FreeMegaMagnet--;
					break;
				case "Nitro":
					UserInfoHolder.Profile.FreeSuperNitro--;
					break;
			}
		}

		private void UpdateItemsCost()
		{
			_price = CurrenciesConfig.GetGasStationBoosterCost(RestoresCount);
		}
	}
}
