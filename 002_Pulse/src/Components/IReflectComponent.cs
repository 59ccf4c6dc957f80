/*
 * Component that hands out maps of its own properties and methods.
 */
namespace Pulse.Components
{
    public interface IReflectComponent
    {
        PropertyMap GetPropertyMap();
        MethodMap GetMethodMap();
    }
}
