/*
 * Checks two rules of the content layer. Disposing a ContentManagerNode tree releases each child's
 * content before the parent's own. ResourceInfoComparer treats type plus name as one cache key.
 * RecordingContent writes its name into a shared list when disposed, so that list shows the
 * disposal order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pulse.Content;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class ContentTests
	{
		[Fact]
		public void DisposingAParentDisposesTheChildrensContentFirst()
		{
			var disposed = new List<string>();
			var parent = new ContentManagerNode("root");
			// Passing the parent to the constructor links the child to it, and GetById then finds
			// the child by the id given here.
			var child = new ContentManagerNode("level", parent);
			parent.AddContent(new RecordingContent("root content", disposed));
			child.AddContent(new RecordingContent("level content", disposed));

			Assert.Same(child, parent.GetById("level"));
			parent.Dispose();

			// The child's content is released first, although the parent and its content were
			// created first.
			Assert.Equal(new[] { "level content", "root content" }, disposed);
		}

		[Fact]
		public void ResourceInfosOfTheSameTypeAndNameAreOneCacheKey()
		{
			var comparer = new ResourceInfoComparer();
			var a = new ResourceInfo(typeof(Stream), "a.png");

			Assert.True(comparer.Equals(a, new ResourceInfo(typeof(Stream), "a.png")));
			// The same name under a different type is a different key.
			Assert.False(comparer.Equals(a, new ResourceInfo(typeof(string), "a.png")));
		}

		/// <summary>
		/// Only Dispose is used here: it appends this content's name to the shared list, and every
		/// other member returns null or does nothing.
		/// </summary>
		class RecordingContent : IContentManager
		{
			readonly string _name;
			readonly List<string> _disposed;

			public RecordingContent(string name, List<string> disposed)
			{
				_name = name;
				_disposed = disposed;
			}

			public void Dispose() { _disposed.Add(_name); }
			public string GetDirectoryName(string path) { return null; }
			public string GetFileName(string path) { return null; }
			public string CombinePath(string path1, string path2) { return null; }
			public Stream OpenStream(string name) { return null; }
			public T Load<T>(string name) where T : class { return null; }
			public object Load(Type type, string name) { return null; }
			public T Load<T>(ResourceInfo resourceInfo) where T : class { return null; }
			public object Load(ResourceInfo resourceInfo) { return null; }
			public void UnLoad() { }
		}
	}
}
