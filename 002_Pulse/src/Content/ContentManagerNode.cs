/*
 * Resolves content requests through a tree of nodes. Each node first asks its own attached content
 * managers, in the order they were added, and then falls back to its parent chain. Parent and
 * child links stay in step because the Parent setter and AddChild/RemoveChild call each other.
 * Dispose cascades down the tree, but UnLoad does not.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace  Pulse.Content
{
	public class ContentManagerNode : IHierarchicContentManager
	{
		private readonly List<IHierarchicContentManager> _childs;
		private readonly List<IContentManager> _contents;

		private IHierarchicContentManager _parent;
		public object Tag;

		public ContentManagerNode(string id, IHierarchicContentManager parent)
		{
			Id = id;
			Parent = parent;

			_childs = new List<IHierarchicContentManager>();
			_contents = new List<IContentManager>();
		}

		public ContentManagerNode(string id) : this(id, null){}

        public void AddChild(IHierarchicContentManager manager)
        {
            // The reference check skips duplicates and also ends the mutual recursion. A direct
            // call adds first, then sets Parent, whose setter calls back into AddChild and finds
            // the child already present.
            if (!_childs.Exists(c => c == manager))
            {
                _childs.Add(manager);
                manager.Parent = this;
            }
        }

        public void RemoveChild(IHierarchicContentManager manager)
        {
			if (_childs.Exists(c => c == manager))
            {
                // Removing before clearing Parent matters. The setter then calls RemoveChild
                // again, which finds nothing and stops.
                _childs.Remove(manager);
                manager.Parent = null;
            }
        }

        public string Id { get; private set; }

        /// <summary>
        /// Searches direct children only, not deeper descendants, and returns the first whose Id
        /// matches.
        /// </summary>
        public IHierarchicContentManager GetById(string childId)
        {
            return _childs.Find(c => c.Id == childId);
        }

		public IHierarchicContentManager Parent{
			get{ return _parent; }
			set{
                // _parent is assigned before the old and new parents are told, so the new parent's
                // call back into this setter sees no change; the old parent's RemoveChild sets it
                // back to null, so the new parent is told through value.
                if (value != _parent)
                {
					var oldParent = _parent;
					_parent = value;
					if ( oldParent != null){
						oldParent.RemoveChild(this);
					}
					
					if ( value != null){
						value.AddChild(this);
					}
				}
			}
		}

		public void AddContent (IContentManager content){
			_contents.Add(content);
		}
		public void RemoveContent(IContentManager content){
			_contents.Remove(content);
		}

        public T Load<T>(string name) where T : class
        {
           return Load(typeof (T), name) as T;
        }

        public object Load(Type type, string name)
        {
            var resInfo = new ResourceInfo(type, name);
            return Load(resInfo);
        }

        public T Load<T>(ResourceInfo resourceInfo) where T : class
        {
            return (Load(resourceInfo) as T);
        }

		/// <summary>
		/// The first non-null result wins. For a node with contents A and B and a parent P: if A
		/// returns null and B returns an object, that object is returned and P is never asked. Null
		/// comes back only when every content and every ancestor yields null.
		/// </summary>
		public object Load (ResourceInfo resourceInfo)
		{
			object ret = null;

            for (int i = 0; i < _contents.Count; i++)
			{
				ret  = _contents[i].Load (resourceInfo);
                if (ret != null){
				    break;
                }
			}    

			if (ret == null && _parent != null) {
				ret = _parent.Load (resourceInfo);
			}

			return ret;
		}

		/// <summary>
		/// Unloads only this node's own contents. Child nodes are not visited.
		/// </summary>
		public void UnLoad ()
		{
			int count = _contents.Count;
            for (int i = 0; i < count; i++) {
				_contents[i].UnLoad ();
			}
		}

		/// <summary>
		/// Disposes child nodes first, then this node's contents.
		/// </summary>
		public void Dispose ()
		{
			var count = _childs.Count;
			for (var i = 0; i<count; i++){
				_childs[i].Dispose();				
			}

			count = _contents.Count;
            for (var i = 0; i < count; i++)
            {
                _contents[i].Dispose();
            }
		}

		public string GetDirectoryName (string path)
		{
			throw new NotImplementedException ();
		}

		public string GetFileName (string path)
		{
			throw new NotImplementedException ();
		}

		public string CombinePath(string path1, string path2){
			throw new NotImplementedException();
        } 

        /// <summary>
        /// Uses the same lookup order as Load: own contents first, then the parent chain.
        /// </summary>
        public Stream OpenStream (string name)
		{
			Stream stream = null;
			for (int i = 0; i < _contents.Count; i++) {
				stream = _contents [i].OpenStream (name);
				if(stream != null){
					break;
				}
			}

			if (stream == null && _parent != null) {
				stream = _parent.OpenStream (name);
			}

			return stream;
		}

		public bool StreamExists (string name)
		{
			throw new NotImplementedException ();
		}


		public override string ToString ()
		{
			return Id;
		}
    }
}
