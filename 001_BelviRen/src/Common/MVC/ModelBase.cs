/*
 * Base for list models, carrying a string Id set once at construction.
 */
namespace BelviRen.Common.MVC
{
    public abstract class ModelBase
    {
        protected ModelBase(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
