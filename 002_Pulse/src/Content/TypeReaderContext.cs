/*
 * Immutable value handed to each reader for one read: the requested resource info, its open
 * stream, and the support object giving access to providers, platform and content manager.
 */
using System.IO;

namespace Pulse.Content
{
	public struct TypeReaderContext
	{
		public readonly ResourceInfo ResourceInfo;
		public readonly Stream Stream;
		public readonly ContentReaderSupport Support;

		public TypeReaderContext(Stream st, ResourceInfo resourceInfo, ContentReaderSupport support)
		{
			Stream = st;
			Support = support;
			ResourceInfo = resourceInfo;
		}
	}
}
