/*
 * A scroll item exposes its scene nodes and its size; the contravariant generic form also accepts
 * typed data.
 */
using System;
using System.Collections.Generic;
using Pulse.Scene;
using Pulse.MVC;

namespace Pulse.MVC
{
    public interface IScrollItem : IDisposable
    {
        IReadOnlyList<Node> Views { get; }
        Size ItemSize { get; }
    }
}

namespace Pulse.MVC
{
    public interface IScrollItem<in T> : IScrollItem
    {
        void SetData(T data);
    }
}
