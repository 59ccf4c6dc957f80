/*
 * Abstract contract for shop screens. Subclasses build themselves from the shop, player and
 * car-power configs plus the current vehicle number, and can jump to the boosters section.
 */
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Scene;
using System;
using BelviRen.Menu;
using BelviRen.Play.Configs;
using Rectangle = Pulse.Rectangle;

namespace BelviRen.Lobby.Shop
{
	public abstract class ShopScreenBase : Screen
	{	
		public abstract void Create(ShopConfig shopConfig, int currentVehicle, PlayerConfig playerConfig, CarPowersConfig carPowersConfig);
		
		
		public abstract void GoToBoosters();
	}
}
