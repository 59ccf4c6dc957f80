/*
 * Exposes held data as an object, together with its Type.
 */
using System;
namespace Pulse
{
    public interface IDataHolder
    {
        Type DataType { get; }
        object DataObject { get; }
    }
}
