/*
 * Plain price data for the shop: each vehicle has a gem unlock price, a required player level, and
 * coin tables indexed by level for weapon and shield.
 */
using Newtonsoft.Json;
using Pulse;

namespace BelviRen.Lobby.Shop
{
  public class ShopConfig

  {
    public class Vehicle
    {
      public int Price;
      public int Level;

      public int[] Weapon;
      public int[] Shield;

      public Upgrade SideGuns;

      /// <summary>
      /// Price is the first purchase in gems, and Upgrades[n] is the coin cost of leaving level n +
      /// 1.
      /// </summary>
      public class Upgrade
      {
        public int Price;
        public int[] Upgrades;
      }

      public Upgrade MachineGun;
    }

    public Vehicle[] Vehicles;

    public int[] FirePower;
    public int[] DoubleScore;
    public int[] Nitro;
    public int[] Magnet;
    public int[] RepairKit;
    public int DoubleCoins;
  }
}
