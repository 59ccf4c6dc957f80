/*
 * Holds the display state of one car in the shop. CarShopItemView.SetData reads the purchase,
 * selection, lock, extra flags, power texts and required level from it. The view writes back
 * IsActive in SetData and IsOpened every frame in OnUpdate.
 */
namespace BelviRen.Lobby.Shop.Cars
{
    using Common.MVC;

    public class CarShopModel : IconModelBase
    {
        public CarShopModel() : base(string.Empty)
        {          
        }

        /// <summary>
        /// Set by SetData: true only when the item sits at the zero position.
        /// </summary>
        public bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// Set each frame: true while any upgrade row of this car is opened.
        /// </summary>
        public bool IsOpened
        {
            get;
            set;
        }

        public bool Locked
        {
            get;
            set;
        }

        /// <summary>
        /// Chooses between the purchased layout (select button) and the lock layout in SetData.
        /// </summary>
        public bool Purshased
        {
            get;
            set;
        }

        public bool Selected
        {
            get;
            set;
        }

        public int ShieldLevel
        {
            get;
            set;
        }

        public int WeaponLevel
        {
            get;
            set;
        }

        public int SideGunsLevel
        {
            get;
            set;
        }

        public int MachineGunLevel
        {
            get;
            set;
        }

        public bool ExtraMagnet
        {
            get;
            set;
        }

        public bool ExtraSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Shown as-is in the view's power text nodes.
        /// </summary>
        public string Power0
        {
            get;
            set;
        }

        public string Power1
        {
            get;
            set;
        }

        public string MaxPower
        {
            get;
            set;
        }

        public int RequiresLevel
        {
            get;
            set;
        }
    }
}
