/*
 * Looks up a content type reader by runtime Type or by generic parameter.
 */
using System;

namespace Pulse.Content
{
    public interface IContentTypeReaderManager
    {
        IContentTypeReader GetReader(Type t);
        IContentTypeReader<T> GetReader<T>();
    }
}
