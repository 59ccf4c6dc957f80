/*
 * Reads a resource as raw bytes by copying the whole content stream into an array, with no
 * decoding; the reader manager maps byte[] to this reader.
 */
namespace Pulse.Content
{
	public class ByteArrayReader : IContentTypeReader<byte[]>
	{
		#region IContentTypeReader<byte[]>

		public byte[] ReadType(TypeReaderContext context, object instance)
		{
			return context.Stream.ToByteArray();
		}

		#endregion

		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion
	}
}
