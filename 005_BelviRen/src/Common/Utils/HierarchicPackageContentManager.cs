/*
 * A content manager that forms a tree. Each node loads from its own package and asks its parent
 * when that yields null, so lookups climb toward the root. Parent and child links stay in step
 * from either side: AddChild and RemoveChild set the child's Parent, and the Parent setter calls
 * back into the old and new parents. The checks in each method stop this loop after one round.
 * Disposing a node disposes its children and then calls the base dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pulse;
using Pulse.Content;
using Pulse.Resource.Package;

namespace BelviRen.Common.Utils
{
	public class HierarchicPackageContentManager : PackageContentManager, IHierarchicContentManager
	{
        public HierarchicPackageContentManager(string id,
                               IHierarchicContentManager parent,
                               Game game,
                               Package package)
            : base(game, package)
        {
            Id = id;
            Parent = parent;
            _childs = new List<IHierarchicContentManager>();
        }

        public HierarchicPackageContentManager(string id, Game game, Package package)
            : this(id, null, game, package)
        {
        }

        /// <summary>
        /// Adding an existing child does nothing. Otherwise the child is stored, and its Parent
        /// setter detaches it from any former parent.
        /// </summary>
        public void AddChild(IHierarchicContentManager manager)
        {
            if (!_childs.Exists(c => c == manager))
            {
                _childs.Add(manager);
                manager.Parent = this;
            }
        }

        /// <summary>
        /// Clears the child's Parent only if it was a child here, so removing an unknown manager
        /// leaves that manager untouched.
        /// </summary>
        public void RemoveChild(IHierarchicContentManager manager)
        {
            if (_childs.Exists(c => c == manager))
            {
                _childs.Remove(manager);
                manager.Parent = null;
            }
        }

        public string Id { get; private set; }

        /// <summary>
        /// Returns the first child whose Id matches exactly, or null when none does.
        /// </summary>
        public IHierarchicContentManager GetById(string childId)
        {
            return _childs.Find(c => c.Id == childId);
        }

        public IHierarchicContentManager Parent
        {
            get { return _parent; }

            // The field is set before the old parent's RemoveChild and the new parent's AddChild,
            // so the new parent's call back into this setter sees no change; the old parent's
            // RemoveChild sets it back to null, so the new parent is told through value.
            set
            {
                if (value != _parent)
                {
                    var oldParent = _parent;
                    _parent = value;
                    if (oldParent != null)
                        oldParent.RemoveChild(this);
                    if (value != null)
                        value.AddChild(this);
                }
            }
        }

        public override object Load(Type type, string name)
        {
            var resourceInfo = new ResourceInfo(type, name);
            return Load(resourceInfo);
        }

        /// <summary>
        /// A null result from this package falls through to the parent, which may in turn ask its
        /// own parent, until a match is found or the root is reached.
        /// </summary>
        public override object Load(ResourceInfo resourceInfo)
        {
            var ret = base.Load(resourceInfo);
            if ((ret == null) && (_parent != null))
                ret = _parent.Load(resourceInfo);
            return ret;
        }

        public override Stream OpenStream(string name)
        {
            var ret = base.OpenStream(name);
            if ((ret == null) && (_parent != null))
                ret = _parent.OpenStream(name);
            return ret;
        }

        #region IDisposable implementation

        /// <summary>
        /// Children are disposed only on explicit disposal, and before the base releases this
        /// node's package.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var n = _childs.Count;
                for (var i = 0; i < n; ++i)
                    _childs[i].Dispose();
            }
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return Id;
        }

        #endregion //IDisposable implementation

        private readonly List<IHierarchicContentManager> _childs;
        private IHierarchicContentManager _parent;
	}
}
