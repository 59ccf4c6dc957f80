/*
 * Runs the shop screen, which has a cars tab and a boosters tab. Create picks the car to show,
 * builds the screen through the base Create, and may start onboarding for the first car. Cars are
 * paged around a ring of seven: each step puts the new car in the second holder and plays a slide,
 * and the slide's Done handler calls SetCurrentCar to move it into the first holder. Car and
 * booster views are built lazily and cached. Their purchases are tracked under one token per
 * Create, and closing tracks a no-purchase event if none occurred. While onboarding exists it
 * filters touches and swiping is off.
 */
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Common;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Play.Configs;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;

namespace BelviRen.Lobby.Shop
{
	public class ShopScreen : ShopScreenBase
	{
		private const int CarsCount = 7;

		private ButtonNode _carsButton;
		private ButtonNode _boostersButton;
		private Node _shops;
		private Node _carsNode;
		private Node _car1;
		private Node _car2;
		private ButtonNode _backButton;
		private ButtonNode _nextButton;
		private int _currentCar;

		private readonly IUserInfoHolder _userInfoHolder;
		private readonly ShopCar[] _cars = new ShopCar[CarsCount];
		private ShopBoosters _boosters;
		private ShopConfig _config;
		private OnBoarding _onBoarding;
		private bool _move;
		private string _shopId;
		private readonly IAnalyticsService _analyticsService;
		private readonly IGenericEventsFactory _eventsFactory;
		private bool _anyPurchaseMade;

		public ShopScreen(MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder, TopPanel topPanel, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory)
		{
			_menuNodesFactory = menuNodesFactory;
			_userInfoHolder = userInfoHolder;
			_analyticsService = analyticsService;
			_eventsFactory = eventsFactory;
			_topPanel = topPanel;
			_topPanel.SetInitiator(GenericEvent.EventInitiator.Shop);
			// Called before anything here indexes VehiclesParams by car number, which ranges 0 to
			// 6.
			_userInfoHolder.Profile.ExpandCarsCount(CarsCount);
		}

		public override void Create(ShopConfig shopConfig, int currentVehicle, PlayerConfig playerConfig, CarPowersConfig carPowersConfig)
		{
			// A fresh token per Create ties every ShopEvent from this visit together.
			_shopId = EventTokenGenerator.GenerateEventToken();
			_config = shopConfig;
			// A negative currentVehicle means no explicit choice, so the profile's selected
			// vehicle is shown.
			if (currentVehicle >= 0)
			{
				_currentCar = currentVehicle;
			}
			else
			{
				_currentCar = _userInfoHolder.Profile.SelectedVehicle;
			}
			
			Create(_menuNodesFactory, _topPanel);

			// Onboarding 8 starts only for the first car while its weapon level is below 2.
			// SendEvent replaces it with onboarding 2 once the selected car's weapon level exceeds
			// 1.
			if (_currentCar == 0)
			{
				var carInfo = _userInfoHolder.Profile.VehiclesParams[_currentCar];
				if (carInfo.WeaponLevel < 2)
				{
					ShowOnBoarding(8);
					_cars[_currentCar].ShowOnboarding();
				}
			}
		}

		public override void GoToBoosters()
		{
			ShowBoosters();
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateShopNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyShopNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			_carsButton = node.FindById<ButtonNode>("carsBtn");
			_boostersButton = node.FindById<ButtonNode>("boostersBtn");
			var doneButton = node.FindById<ButtonNode>("doneBtn");
			doneButton.Clicked += OnCloseClicked;

			_shops = node.FindById<Node>("shops");
			_carsNode = _shops.FindById<Node>("cars");
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car"));

			_carsButton.Clicked += ShowCars;
			_boostersButton.Clicked += OnBoosters;
			_car1 = _shops.FindById<Node>("car0_holder");
			_car2 = _shops.FindById<Node>("car1_holder");

			// The enter actions of car_prev and car_next play the slides. Their Done handlers
			// finish each page turn by calling SetCurrentCar.
			var prev = _carsNode.StateMachine.FindStateById("car_prev");
			prev.EnterAction.Done += OnPrevAnimationDone;

			var next = _carsNode.StateMachine.FindStateById("car_next");
			next.EnterAction.Done += OnNextAnimationDone;

			_backButton = _shops.FindById<ButtonNode>("backBtn");
			_backButton.Clicked += OnPrevCar;
			_nextButton = _shops.FindById<ButtonNode>("nextBtn");
			_nextButton.Clicked += OnNextCar;

			SetCurrentCar();
		}

		private void OnNextCar()
		{
			SoundsCommon.PlayButtonClick();
			NextCar();
		}

		private void OnPrevCar()
		{
			SoundsCommon.PlayButtonClick();
			PrevCar();
		}

		private void OnCloseClicked()
		{
			SoundsCommon.PlayButtonClick();
			// Only a purchased car becomes the selected vehicle, so closing on an unowned car
			// keeps the previous selection.
			if (_userInfoHolder.Profile.VehiclesParams[_currentCar].Purchased)
			{
				_userInfoHolder.Profile.SelectedVehicle = _currentCar;
			}

			// A visit with no purchase is still tracked, as a ShopEvent with category None and
			// amount 0.
			if (!_anyPurchaseMade)
			{
				_analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.None, "None", 0, Currency.None));
			}

			_topPanel.ClearInitiator();
			FireClose();
		}

		protected override void DeinitializeControls(Node node)
		{
			// Cars never visited stay null in the array and are skipped.
			foreach (var car in _cars)
			{
				if (car != null)
				{
					car.Destroy();
				}
			}

			if (_onBoarding != null)
			{
				_onBoarding.Destroy();
				_onBoarding = null;
			}
		}

		private void SetCurrentCar()
		{
			try
			{
				// Sending default then car resets the animation state before the current car is
				// placed in the first holder. The selected state is added only for the profile's
				// selected vehicle.
				_carsNode.StateMachine.SendEvent(new ParamEvent<string>("default"));
				_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car"));
				SetCar(_currentCar, _car1);
				if (_userInfoHolder.Profile.SelectedVehicle == _currentCar)
				{
					_carsNode.StateMachine.SendEvent(new ParamEvent<string>("selected"));
				}

				FireUpdate();

				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SelectCar)
					.AddEventValue(GenericEvent.EventValue.Succeeded)
					.AddEventInitiator(GenericEvent.EventInitiator.SelectButton)
					.AddAdditionalParams(_currentCar.ToString()));
			}
			catch (System.Exception e)
			{
				// The failure is tracked with the exception message and then rethrown, so callers
				// still see the exception.
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SelectCar)
					.AddEventValue(GenericEvent.EventValue.Failed)
					.AddAdditionalParams(e.Message));
				throw;
			}
		}

		private void SetCar(int index, Node placeholder)
		{
			var carNode = GetCar(index);
			// A cached car node may still sit in the other holder, so it is detached first. The
			// target holder is then emptied so it holds one car.
			if (carNode.Parent != null)
			{
				carNode.Parent.RemoveChild(carNode);
			}

			placeholder.RemoveAllChildren();
			placeholder.AddChild(carNode);
		}

		private void OnNextAnimationDone()
		{
			SetCurrentCar();
		}

		private void OnPrevAnimationDone()
		{
			SetCurrentCar();
		}

		private void NextCar()
		{
			// Wraps forward; e.g. car 6 goes to car 0. The new car goes into the second holder for
			// the slide.
			_currentCar = (_currentCar + 1) % CarsCount;
			SetCar(_currentCar, _car2);
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car_next"));
		}

		private void PrevCar()
		{
			// Adding CarsCount before % keeps the index non-negative; e.g. car 0 gives (0 - 1 + 7)
			// % 7 = 6.
			_currentCar = (_currentCar - 1 + CarsCount) % CarsCount;
			SetCar(_currentCar, _car2);
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car_prev"));
		}

		private void ShowCars()
		{
			SoundsCommon.PlayButtonClick();
			_shops.StateMachine.SendEvent(new ParamEvent<string>("cars"));
		}

		private void OnBoosters()
		{
			SoundsCommon.PlayButtonClick();
			ShowBoosters();
		}

		private void ShowBoosters()
		{
			_shops.StateMachine.SendEvent(new ParamEvent<string>("boosters"));
			// The boosters view is built and subscribed once, on the first visit. Later visits
			// only switch the state.
			if (_boosters == null)
			{
				_boosters = new ShopBoosters();
				_boosters.Create(_shops, _userInfoHolder, _config);
				_boosters.OnPurchase += OnBoostersPurchase;
			}
		}

		private void OnBoostersPurchase(string item, int amount, Currency currency)
		{
			_anyPurchaseMade = true;
			_analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Booster, item, amount, currency));
			FireUpdate();
		}

		private void OnCarPurchase(string item, int amount, Currency currency)
		{
			_anyPurchaseMade = true;
			// VehicleType records the car on screen at the moment of purchase.
			_analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Car, item, amount, currency) { VehicleType = _currentCar });
			FireUpdate();
		}

		private Node GetCar(int index)
		{
			// Each car view is built once, on first display, and its node is reused afterwards.
			if (_cars[index] != null)
			{
				return _cars[index].Node;
			}

			var node = _menuNodesFactory.CreateCarNode(index);
			var car = new ShopCar();
			car.Create(node, index, _config.Vehicles[index], _userInfoHolder);
			car.OnPurchase += OnCarPurchase;
			// The lambdas capture index, so details analytics report the car number along with the
			// item id.
			car.OnDetailsOpen += id =>
			{
				OnDetailsOpen(id, index);
			};
			car.OnDetailsFailed += id =>
			{
				OnDetailsFailed(id, index);
			};
			_cars[index] = car;
			return car.Node;
		}

		private void OnDetailsOpen(string itemId, int carId)
		{
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.ClickOnDetails)
				.AddEventValue(GenericEvent.EventValue.Succeeded)
				.AddEventInitiator(GenericEvent.EventInitiator.DetailsButton)
				.AddAdditionalParams("Car number: " + carId + "; Item: " + itemId));
		}

		private void OnDetailsFailed(string itemId, int carId)
		{
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.ClickOnDetails)
				.AddEventValue(GenericEvent.EventValue.Failed)
				.AddEventInitiator(GenericEvent.EventInitiator.DetailsButton)
				.AddAdditionalParams("Car number: " + carId + "; Item: " + itemId));
		}

		public override void Draw(GameTime time, Pulse.Graphics.Batching.Batcher batcher)
		{
			base.Draw(time, batcher);
			// The overlay is drawn after the base screen, so it appears over it.
			if (_onBoarding != null)
			{
				_onBoarding.Draw(time, batcher);
			}
		}

		public override void Update(GameTime time)
		{
			base.Update(time);
			if (_onBoarding != null)
			{
				_onBoarding.Update(time);
			}
		}

		public override void SendEvent(AbstractTouchEvent e)
		{
			// With onboarding active, touches that FilterEvent approves are accepted, and swipe
			// paging is skipped entirely.
			if (_onBoarding != null)
			{
				if (_onBoarding.FilterEvent(e.Touch))
				{
					e.Accept();
				}
			}
			else
			{
				if (e is TouchEvent)
				{
					// A touch arms swiping. A move more than 100 along Y from the touch start
					// pages once and disarms until the next touch. Negative d goes to the next
					// car; e.g. d = -150 calls NextCar, d = 80 does nothing.
					_move = true;
				}
				var move = e as MoveEvent;
				if (move != null && _move)
				{
					int d = move.MoveTouch.Location.Y - move.Touch.Location.Y;
					if (System.Math.Abs(d) > 100)
					{
						if (d < 0)
						{
							NextCar();
						}
						else
						{
							PrevCar();
						}
						_move = false;
					}
				}
			}

			// The base screen gets every event, after any accept above.
			base.SendEvent(e);
			if (_onBoarding != null)
			{
				// After the base has handled the touch, a weapon level above 1 on the selected car
				// ends onboarding 8 and starts onboarding 2.
				if (_onBoarding.Id == 8)
				{
					var carInfo = _userInfoHolder.Profile.VehiclesParams[_userInfoHolder.Profile.SelectedVehicle];
					if (carInfo.WeaponLevel > 1)
					{
						_onBoarding.Destroy();
						_onBoarding = null;
						ShowOnBoarding(2);
					}
				}
				
			}
			// Car views receive touches only when no onboarding remains after the base handled the
			// event.
			if (e is TouchEvent && _onBoarding == null)
			{
				foreach (var car in _cars)
				{
					if (car != null)
					{
						car.SendEvent(e);
					}
				}
			}
		}

		private void ShowOnBoarding(int id)
		{
			_onBoarding = new OnBoarding();
			_onBoarding.Create(_menuNodesFactory, id);
		}
	}
}
