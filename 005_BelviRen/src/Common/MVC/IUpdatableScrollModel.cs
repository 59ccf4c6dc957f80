/*
 * Lets a scroll model be refreshed from a ModelBase value passed in.
 */
using BelviRen.Common.MVC;

namespace BelviRen.Common.MVC
{
    public interface IUpdatableScrollModel
    {
        void UpdateModel(ModelBase baseModel);
    }
}
