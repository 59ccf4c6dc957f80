/*
 * Supplies a child view node. Because TView is declared out, a creator of a Node subtype can stand
 * in for a creator of its base type.
 */
using Pulse.Scene;

namespace BelviRen.Common.MVC
{    
    public interface IChildViewCreator<out TView> where TView : Node
    {
        TView GetChildView();    
    }
}
