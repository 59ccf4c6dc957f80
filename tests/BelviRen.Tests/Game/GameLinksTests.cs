using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Pulse.Actions;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.Lobby.SpinToWin.Classic;
using BelviRen.Lobby.Shop;
using BelviRen.Play.Hud.GasStation;
using BelviRen.Tests.Android;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Lobby
{
	/// <summary>
	/// Parts of the game that the app's container hands out and its screens call: the shop, the
	/// gas station and spin to win, the loading screen around a connection's work, the wheel's spin.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class GameLinksTests : IClassFixture<App>, ILoadingScreen
	{
		private readonly App _app;
		private readonly List<string> _loading = new List<string>();

		public GameLinksTests(App app)
		{
			_app = app;
		}

		public void ShowLoadingScreen() => _loading.Add("shown");
		public void HideLoadingScreen() => _loading.Add("hidden");
		public bool IsMessageEnabled { get; set; }

		[Fact]
		public void TheContainerHandsOutTheShopTheGasStationAndTheClassicSpinToWin()
		{
			// Each is made with its screen's scene, which is missing: the registration is checked.
			var registry = _app.Bootstrapper.Resolve<IComponentContext>().ComponentRegistry;
			Func<Type, Type> registered = type => registry.TryGetRegistration(new TypedService(type), out var registration) ? registration.Activator.LimitType : null;
			Assert.Equal(typeof(ShopScreen), registered(typeof(ShopScreenBase)));
			Assert.Equal(typeof(GasStationScreen), registered(typeof(GasStationScreenBase)));
			Assert.Equal(typeof(SpinToWinControllerClassic), registered(typeof(SpinToWinControllerBase)));
			Assert.Equal(typeof(SpinToWinViewClassic), registered(typeof(SpinToWinViewBase)));
		}

		[Fact]
		public async Task TheLoadingScreenGoesWhenTheConnectionsWorkEndsEitherWay()
		{
			var facade = _app.Bootstrapper.Resolve<IUIExceptionHandlerFacade>(new TypedParameter(typeof(ILoadingScreen), this));

			await facade.ConnectionLostPopup(() => Task.Delay(1));
			Assert.Equal(new[] { "shown", "hidden" }, _loading);

			// The lost-connection popup that follows a failure needs its scene.
			_loading.Clear();
			await Record.ExceptionAsync(() => facade.ConnectionLostPopup(() => throw new WebException("lost")));
			Assert.Equal("hidden", _loading[1]);
		}

		[Fact]
		public void TheWheelTurnsAtItsFullSpeedOnceTheTimeToFullSpeedHasRun()
		{
			var wheel = new Node(_app.Bootstrapper.Game, null);
			var spin = (AbstractAction)Activator.CreateInstance(typeof(BelviRenGame).Assembly.GetType("BelviRen.Common.WheelSpinAction"),
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { wheel, 100, 1.2 }, null);
			Func<float> step = () =>
			{
				var before = wheel.TransformModel.Angle;
				spin.Step(10);
				return (wheel.TransformModel.Angle - before + 360) % 360;
			};

			spin.Begin();
			Assert.True(step() < 2);
			for (var elapsed = 10; elapsed < 110; elapsed += 10)
				step();
			// 1.2 degrees a millisecond.
			Assert.Equal(12f, step(), 3);
			Assert.Equal(12f, step(), 3);
		}
	}
}
