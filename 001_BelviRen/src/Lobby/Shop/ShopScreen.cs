/*
 * Runs the shop screen: a four-car carousel and a boosters tab, with purchases reported to
 * analytics. Car nodes are built on first use and cached; the next or previous car is put into the
 * second holder and a transition state starts, and when that state's enter action finishes
 * SetCurrentCar resets the state machine and moves the car into the first holder. Vertical drags
 * over 100 units switch cars like the buttons. While an onboarding overlay exists it draws on top
 * and filters touches, and car nodes get no touches.
 */
using System;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;

namespace BelviRen.Lobby.Shop
{
    internal class ShopScreen : Screen
    {
	    private const int CarsCount = 4;

        /// <summary>
        /// Car controllers by vehicle index, filled lazily by GetCar; a null slot has not been
        /// shown yet.
        /// </summary>
        private readonly ShopCar[] _cars = new ShopCar[CarsCount];

	    private ButtonNode _carsButton;
	    private ButtonNode _boostersButton;

	    private Node _shops;
	    private Node _carsNode;
	    private Node _car1;
		private Node _car2;

	    private ButtonNode _backButton;
	    private ButtonNode _nextButton;

		private int _currentCar;

		private IUserInfoHolder _userInfoHolder;

	    private ShopBoosters _boosters;
		private ShopConfig _config;

		private OnBoarding _onBoarding;
		private bool _move;
		private string _shopId;
	    private IAnalyticsService _analyticsService;
	    /// <summary>
	    /// Set by any car or booster purchase; closing while it is false sends a ShopEvent with
	    /// category None.
	    /// </summary>
	    private bool _anyPurchaseMade;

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
            _boostersButton.Clicked += ShowBoosters;

            _car1 = _shops.FindById<Node>("car0_holder");
            _car2 = _shops.FindById<Node>("car1_holder");

            // Both slide animations end the same way: the incoming car moves into the first
            // holder.
            var prevState = _carsNode.StateMachine.FindStateById("car_prev");
			prevState.EnterAction.Done += OnPrevAnimationDone;

			var nextState = _carsNode.StateMachine.FindStateById("car_next");
			nextState.EnterAction.Done += OnNextAnimationDone;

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

            // The car left on screen becomes selected only if purchased; otherwise the earlier
            // selection stays.
            if (_userInfoHolder.Profile.VehiclesParams[_currentCar].Purchased) {
                _userInfoHolder.Profile.SelectedVehicle = _currentCar;
            }

            if(!_anyPurchaseMade)
            {
                _analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.None, "None",0, Currency.None));
            }

            FireClose();
	    }

		protected override void DeinitializeControls(Node node)
		{
			foreach (var car in _cars)
			{
				if(car != null)
					car.Destroy();
			}

			if (_onBoarding != null)
			{
				_onBoarding.Destroy();
				_onBoarding = null;
			}
		}

		private void SetCurrentCar()
		{
			// Sending default then car restarts the state machine in the car state, clearing any
			// car_next or car_prev state; selected is added only for the profile's chosen vehicle.
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("default"));
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car"));

			SetCar(_currentCar, _car1);

            if(_userInfoHolder.Profile.SelectedVehicle == _currentCar)                
                _carsNode.StateMachine.SendEvent(new ParamEvent<string>("selected"));

			FireUpdate();
		}

		private void SetCar(int index, Node placeholder)
		{
			var car = GetCar(index);

			// Detaching first lets a cached car move between holders, since its node may still sit
			// in the other one.
			if(car.Parent != null)
				car.Parent.RemoveChild(car);

			placeholder.RemoveAllChildren();
			placeholder.AddChild(car);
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
            // Wraps around: from 3 the next is (3+1)%4 = 0; PrevCar adds CarsCount first, so 0
            // goes to 3 instead of -1.
            _currentCar = (_currentCar + 1) % CarsCount;

			SetCar(_currentCar, _car2);
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car_next"));
		}
            
        private void PrevCar()
        {
            _currentCar = (_currentCar - 1 + CarsCount) % CarsCount;

			SetCar(_currentCar, _car2);
			_carsNode.StateMachine.SendEvent(new ParamEvent<string>("car_prev"));
        }

        public void Create(MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder, ShopConfig shopConfig, TopPanel topPanel, IAnalyticsService analyticsService, int currentVehicle)
        {
            _shopId = ClientEventsSender.GenerateEventToken();
            _config = shopConfig;
            _analyticsService = analyticsService;

	        _userInfoHolder = userInfoHolder;

            // Only a positive value overrides the profile, so 0 means use the selected vehicle.
            if (currentVehicle > 0)
            {
                _currentCar = currentVehicle;
            }
            else
            {
                _currentCar = _userInfoHolder.Profile.SelectedVehicle;
            }
	        Create(menuNodesFactory, topPanel);

            // Onboarding 8 shows only while the first vehicle's WeaponLevel is below 2; the car's
            // own onboarding uses the _cars entry that GetCar cached when the current car was
            // shown.
            if (_currentCar == 0)
            {
                var firstVehicle = _userInfoHolder.Profile.VehiclesParams[_currentCar];

                if (firstVehicle.WeaponLevel < 2)
                {
                    ShowOnBoarding(8);

                    _cars[_currentCar].ShowOnboarding();
                }
            }
        }

		private void ShowCars()
		{
			SoundsCommon.PlayButtonClick();
			_shops.StateMachine.SendEvent(new ParamEvent<string>("cars"));
		}

		private void ShowBoosters()
		{
			SoundsCommon.PlayButtonClick();

			_shops.StateMachine.SendEvent(new ParamEvent<string>("boosters"));

			// Built once, on first opening of the tab, and reused afterwards.
			if (_boosters == null)
			{
                _boosters = new ShopBoosters();

                _boosters.Create(_shops, _userInfoHolder.Profile, _config); 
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
            // Car purchases also record the vehicle index on screen.
            _analyticsService.TrackEvent(new ShopEvent(_userInfoHolder, _shopId, ShopCategory.Car, item, amount, currency){VehicleType = _currentCar});
            FireUpdate();
        }

		private Node GetCar(int index)
		{
			if(_cars[index] != null)
				return _cars[index].Node;
			
			var carNode = _menuNodesFactory.CreateCarNode(index);

			var result = new ShopCar();

			result.Create(carNode, 
			              _userInfoHolder.Profile.Level, 
						  _userInfoHolder.Profile.VehiclesParams[index],
						  _config.Vehicles[index],
                          _userInfoHolder.Profile);
			result.OnPurchase += OnCarPurchase;

			_cars[index] = result;

			return result.Node;
		}

		public override void Draw(GameTime time, Batcher batcher)
		{
			// Drawn after the screen, so the overlay appears on top.
			base.Draw(time, batcher);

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
			if (_onBoarding != null)
			{
				// With an overlay active, swipe detection is skipped and the event is accepted
				// when the filter returns true; base handling still runs afterwards.
				if (_onBoarding.FilterEvent(e.Touch))
				{
					e.Accept();
				}
			}
			else
			{

				// A touch arms swipe detection; a move compares its Y with the touch start, so 400
				// to 250 gives -150 and the next car, and a positive difference gives the previous
				// one. Disarming afterwards lets one drag switch at most one car.
				if (e is TouchEvent)
				{
					_move = true;
				}
				var moveEvent = e as MoveEvent;
				if (moveEvent != null && _move)
				{
					var diff = moveEvent.MoveTouch.Location.Y - moveEvent.Touch.Location.Y;
					if (Math.Abs(diff) > 100)
					{
						if (diff < 0)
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
				

			base.SendEvent(e);

			// After base handling, onboarding 8 is replaced by onboarding 2 once the selected
			// vehicle's WeaponLevel is above 1.
			if (_onBoarding != null && _onBoarding.Id == 8)
			{
				var params1 = _userInfoHolder.Profile.VehiclesParams[_userInfoHolder.Profile.SelectedVehicle];
				if (params1.WeaponLevel > 1)
				{
					_onBoarding.Destroy();
					_onBoarding = null;
				    ShowOnBoarding(2);                    
				}
			}

			// Cars receive touch events only when no overlay is active.
			if (e is TouchEvent)
			{
				if (_onBoarding == null)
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
		}

        private void ShowOnBoarding(int id)
        {
            _onBoarding = new OnBoarding();
            _onBoarding.Create(_menuNodesFactory, id);                    
        }
	}
}
