/*
 * Binds CarShopModel entries to CarShopItemView views, using StaticDataViewBinding with the given
 * view creator.
 */
namespace BelviRen.Lobby.Shop.Cars
{
    using Common.CachedTable;
    using Common.MVC;

    public class CarsScrollBinding : StaticDataViewBinding<CarShopModel, CarShopItemView>
    {
        public CarsScrollBinding(IChildViewCreator<CarShopItemView> childProvider) : base(childProvider)
        {
        }
    }
}
