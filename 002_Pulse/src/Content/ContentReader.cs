/*
 * A binary reader over a resource stream that also carries the resource's info and its content
 * manager. It decodes strings as UTF-8 and leaves the stream open on dispose.
 */
namespace Pulse.Content
{
    #region Using Directives

    using System.IO;

    #endregion

    public class ContentReader : BinaryReader
    {
        public readonly ResourceInfo ResourceInfo;
        public readonly AbstractContentManager ContentManager;

        public ContentReader(Stream st, ResourceInfo resourceInfo, AbstractContentManager manager) : base(st, System.Text.Encoding.UTF8, true)
        {
            ContentManager = manager;
            ResourceInfo = resourceInfo;
        }
    }
}
