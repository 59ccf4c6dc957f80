/*
 * Content manager arranged as a tree: each one has an Id and a settable Parent, and can add,
 * remove and look up children by Id.
 */
using System;

namespace Pulse.Content
{
    public interface IHierarchicContentManager : IContentManager, IDisposable
    {
        string Id { get; }
        IHierarchicContentManager Parent { get; set; }
        void AddChild(IHierarchicContentManager manager);
        void RemoveChild(IHierarchicContentManager manager);
        IHierarchicContentManager GetById(string childId);
    }
}
