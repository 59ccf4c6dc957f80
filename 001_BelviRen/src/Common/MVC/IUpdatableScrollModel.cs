/*
 * Lets a scroll model refresh its state from a ModelBase instance.
 */
namespace BelviRen.Common.MVC
{
    public interface IUpdatableScrollModel
    {
        void UpdateModel(ModelBase baseModel);
    }
}
