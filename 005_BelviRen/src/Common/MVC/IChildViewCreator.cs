/*
 * Supplies one child view derived from Node. The out modifier makes TView covariant, so the
 * creator can be used where a base view type is expected.
 */
using Pulse.Scene;

namespace BelviRen.Common.MVC
{
    public interface IChildViewCreator<out TView> where TView : Node
    {
        TView GetChildView();
    }
}
