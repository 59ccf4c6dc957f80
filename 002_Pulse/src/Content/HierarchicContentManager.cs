/*
 * Arranges content managers in a tree where a manager that cannot load a resource or open a stream
 * asks its parent, and so on up to the root. Parent and child links are kept consistent from
 * either side: setting Parent updates the old and new parents' child lists, while AddChild and
 * RemoveChild set the child's Parent. Disposing a manager disposes its children before the base
 * disposal runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pulse.Storage;

namespace Pulse.Content
{
	public class HierarchicContentManager : ContentManager, IHierarchicContentManager
	{
		/// <summary>
		/// Holds no duplicates; the list order is the order of addition.
		/// </summary>
		private readonly List<IHierarchicContentManager> _childs;
		private IHierarchicContentManager _parent;

		public HierarchicContentManager(string id, IHierarchicContentManager parent, Game game,
			IStorage storage)
			: base(game, storage)
		{
			Id = id;
			Parent = parent;
			_childs = new List<IHierarchicContentManager>();
		}

		public HierarchicContentManager(string id, Game game, IStorage storage)
			: this(id, null, game, storage)
		{
		}

		#region IHierarchicManager

		public void AddChild(IHierarchicContentManager manager)
		{
			// The existence check also ends the mutual calls: when the Parent setter calls back
			// into AddChild, the manager is already listed and nothing repeats.
			if (!_childs.Exists(c => c == manager))
			{
				_childs.Add(manager);
				manager.Parent = this;
			}
		}

		public void RemoveChild(IHierarchicContentManager manager)
		{
			// After removal, clearing Parent makes the setter call RemoveChild on this manager
			// again, which finds nothing and returns.
			if (_childs.Exists(c => c == manager))
			{
				_childs.Remove(manager);
				manager.Parent = null;
			}
		}

		public string Id { get; private set; }

		public IHierarchicContentManager GetById(string childId)
		{
			// Searches direct children only and returns null when no id matches; with duplicate
			// ids the earliest added child wins.
			return _childs.Find(c => c.Id == childId);
		}

		public IHierarchicContentManager Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				if (value != _parent)
				{
					var prevParent = _parent;
					// The field is set before notifying the old and new parent, so the new parent's
					// callback sees no change; the old parent's RemoveChild sets it back to null, so
					// the new parent is told through value.
					_parent = value;
					if (prevParent != null)
					{
						prevParent.RemoveChild(this);
					}
					if (value != null)
					{
						value.AddChild(this);
					}
				}
			}
		}

		#endregion

		#region IContentManager

		public override object Load(Type type, string name)
		{
			var resourceInfo = new ResourceInfo(type, name);
			return Load(resourceInfo);
		}

		public override object Load(ResourceInfo resourceInfo)
		{
			var result = base.Load(resourceInfo);
			// Only a null result triggers the parent lookup, so a resource this manager can load
			// shadows the parent's one of the same name and type.
			if (result == null && _parent != null)
			{
				result = _parent.Load(resourceInfo);
			}
			return result;
		}

		public override Stream OpenStream(string name)
		{
			var result = base.OpenStream(name);
			if (result == null && _parent != null)
			{
				result = _parent.OpenStream(name);
			}
			return result;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Children are disposed only on explicit disposal, not when disposing is false.
				for (int i = 0, count = _childs.Count; i < count; i++)
				{
					_childs[i].Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the id, so a manager shows up by its id wherever it is turned into a string.
		/// </summary>
		public override string ToString()
		{
			return Id;
		}
	}
}
