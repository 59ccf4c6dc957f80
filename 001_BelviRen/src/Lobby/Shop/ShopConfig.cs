/*
 * Price tables read by the shop pages. Booster arrays are indexed by level - 1, and double coins
 * has one gem price. Each vehicle holds an unlock price, a required level, coin tables, and
 * gem-bought tracks with their upgrade prices.
 */
namespace BelviRen.Lobby.Shop
{
    internal class ShopConfig
    {
        public Vehicle[] Vehicles;

        public int[] FirePower;
        public int[] DoubleScore;

        public int[] Nitro;
        public int[] Magnet;
        public int[] RepairKit;
        public int DoubleCoins;

        public class Vehicle
        {
            public int Price;
            public int Level;

            public int[] Weapon;
            public int[] Shield;

            public Upgrade SideGuns;
            public Upgrade MachineGun;

            public class Upgrade
            {
                public int Price;
                public int[] Upgrades;
            }
        }
    }
}
