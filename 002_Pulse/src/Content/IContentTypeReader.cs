/*
 * Reads one content object from a TypeReaderContext, either untyped or as a covariant T, and is
 * given an instance.
 */
namespace Pulse.Content
{
    public interface IContentTypeReader
    {
        object ReadObject(TypeReaderContext context, object instance);
    }

    public interface IContentTypeReader<out T> : IContentTypeReader
    {
        T ReadType(TypeReaderContext context, object instance);
    }
}
