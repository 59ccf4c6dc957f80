using System;
using System.Collections.Generic;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;

namespace Pulse.Scene
{
	/// <summary>
	/// Scene graph element: owns its children, passes the world transform and custom models down
	/// on update, draws its children in draw order and hands events from the top child down.
	/// </summary>
	public class BaseNode : GameComponent, IEventListener
	{
		public new static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		readonly ComponentCollection<BaseNode> _children;
		readonly UpdateableCollection<BaseNode> _updateableCollection;
		readonly DrawableCollection<BaseNode> _drawableCollection;
		BaseNode _parent;

		public readonly TransformModel TransformModel;

		/// <summary>
		/// When set, world parameters are calculated against this model instead of the parent's.
		/// </summary>
		public TransformModel ParentTransformModel;

		/// <summary>
		/// The custom models handed to the children on the last update.
		/// </summary>
		public ModelCollection ProcessedCustomModels;

		public Rectangle BoundingRect;

		public bool BlockEvents { get; set; }

		public BaseNode(Game game) : base(game)
		{
			TransformModel = new TransformModel();
			_children = new ComponentCollection<BaseNode>();
			_updateableCollection = new UpdateableCollection<BaseNode>(_children);
			_drawableCollection = new DrawableCollection<BaseNode>(_children);
			_children.ComponentRemoved += OnChildRemoved;
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected new static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register("Position", (BaseNode o, Vector2D v) => { o.TransformModel.Position = v; }, o => o.TransformModel.position, Vector2D.Zero);
			map.Register("Origin", (BaseNode o, Vector2D v) => { o.TransformModel.Origin = v; }, o => o.TransformModel.origin, Vector2D.Zero);
			map.Register("Scale", (BaseNode o, Vector2D v) => { o.TransformModel.Scale = v; }, o => o.TransformModel.scale, Vector2D.One);
			map.Register("Skew", (BaseNode o, Vector2D v) => { o.TransformModel.Skew = v; }, o => o.TransformModel.skew, Vector2D.Zero);
			map.Register("Angle", (BaseNode o, float v) => { o.TransformModel.Angle = v; }, o => o.TransformModel.Angle, 0f);
			map.Register("Color", (BaseNode o, Color v) => { o.TransformModel.Color = v; }, o => o.TransformModel.color, Color.White);
			map.Register("TimeScale", (BaseNode o, float v) => { o.TransformModel.TimeScale = v; }, o => o.TransformModel.timeScale, 1f);
			map.Register("BoundingRect", (BaseNode o, Rectangle v) => { o.BoundingRect = v; }, o => o.BoundingRect, new Rectangle());
			return GameComponent.RegisterProperties(map);
		}

		protected new static MethodMap RegisterMethods(MethodMap map)
		{
			return GameComponent.RegisterMethods(map);
		}

		public BaseNode Parent
		{
			get { return _parent; }
		}

		public IReadOnlyList<BaseNode> Children
		{
			get { return _children.All; }
		}

		/// <summary>
		/// Visible children sorted by DrawOrder.
		/// </summary>
		protected DrawableCollection<BaseNode> DrawableCollection
		{
			get { return _drawableCollection; }
		}

		/// <summary>
		/// Active children sorted by UpdateOrder.
		/// </summary>
		protected UpdateableCollection<BaseNode> UpdateableCollection
		{
			get { return _updateableCollection; }
		}

		/// <summary>
		/// This node's own pulser. When set, it is pulsed once per frame with this node's world
		/// time scale, and it drives the actions of this node and its subtree.
		/// </summary>
		public IManualFramePulse Pulser { get; protected set; }

		/// <summary>
		/// The nearest pulser from this node up to the root; the game itself when none is set.
		/// </summary>
		public IFramePulse FramePulse
		{
			get
			{
				for (var node = this; node != null; node = node._parent)
				{
					if (node.Pulser != null)
						return node.Pulser;
				}
				return Game;
			}
		}

		/// <summary>
		/// A node has one parent; adding it elsewhere first removes it from the old parent without
		/// deinitializing it. A child added to an initialized node is initialized at once.
		/// </summary>
		public void AddChild(BaseNode child)
		{
			if (child == null)
				return;
			if (child._parent != null)
				child._parent.RemoveChild(child, ComponentRemoveMode.Remove);
			child._parent = this;
			_children.Add(child);
			if (IsInitialized)
				child.Initialize();
		}

		public void RemoveChild(BaseNode child, ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize)
		{
			if (child != null && child._parent == this)
				_children.Remove(child, mode);
		}

		public void RemoveAllChildren(ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize)
		{
			_children.RemoveAll(mode);
		}

		void OnChildRemoved(BaseNode child, ComponentRemoveMode mode)
		{
			child._parent = null;
			switch (mode)
			{
				case ComponentRemoveMode.Deinitialize:
					child.Deinitialize();
					break;
				case ComponentRemoveMode.Dispose:
					child.Dispose();
					break;
			}
		}

		/// <summary>
		/// Depth-first search of the subtree below this node (this node excluded); the first node
		/// whose Id equals id is returned, or null.
		/// </summary>
		public BaseNode FindById(string id)
		{
			var children = _children.All;
			for (int i = 0; i < children.Count; i++)
			{
				if (children[i].Id == id)
					return children[i];
			}
			for (int i = 0; i < children.Count; i++)
			{
				var found = children[i].FindById(id);
				if (found != null)
					return found;
			}
			return null;
		}

		public T FindById<T>(string id) where T : BaseNode
		{
			return FindById(id) as T;
		}

		/// <summary>
		/// Breadth-first search of the subtree below this node: the nearest node whose Id equals
		/// id, as T (null when none is found or it is of another type).
		/// </summary>
		public T BfSearch<T>(string id) where T : BaseNode
		{
			var queue = new Queue<BaseNode>(_children.All);
			while (queue.Count > 0)
			{
				var node = queue.Dequeue();
				if (node.Id == id)
					return node as T;
				foreach (var child in node._children.All)
					queue.Enqueue(child);
			}
			return null;
		}

		/// <summary>
		/// Every node of type T in the subtree whose Id equals id, in depth-first order.
		/// </summary>
		public List<T> FindAllById<T>(string id) where T : BaseNode
		{
			var result = new List<T>();
			FindAll(result, n => n.Id == id);
			return result;
		}

		public List<T> FindByType<T>() where T : BaseNode
		{
			var result = new List<T>();
			FindAll(result, n => true);
			return result;
		}

		/// <summary>
		/// Looks up count nodes whose ids are the pattern formatted with 0 to count - 1, for
		/// example "timer{0}" gives timer0, timer1, timer2.
		/// </summary>
		public T[] FindByPattern<T>(string pattern, int count) where T : BaseNode
		{
			var result = new T[count];
			for (int i = 0; i < count; i++)
				result[i] = FindById<T>(string.Format(pattern, i));
			return result;
		}

		void FindAll<T>(List<T> result, Func<BaseNode, bool> match) where T : BaseNode
		{
			var children = _children.All;
			for (int i = 0; i < children.Count; i++)
			{
				var child = children[i];
				var typed = child as T;
				if (typed != null && match(child))
					result.Add(typed);
				child.FindAll(result, match);
			}
		}

		/// <summary>
		/// True when the point, taken back into this node's local space, lies in area.
		/// </summary>
		public bool IsInPoint(Point point, Rectangle area)
		{
			var local = TransformWorldToLocal(new Vector2D(point.X, point.Y));
			return local.X >= area.X && local.X < area.X + area.Width && local.Y >= area.Y && local.Y < area.Y + area.Height;
		}

		/// <summary>
		/// A point in world (screen) coordinates in this node's own coordinates, origin included.
		/// </summary>
		public Vector2D TransformWorldToLocal(Vector2D point)
		{
			var local = new Vector2D(point.X - TransformModel.worldPosition.X, point.Y - TransformModel.worldPosition.Y);
			Matrix2D inverse;
			Matrix2D.Invert(ref TransformModel.worldTransform, out inverse);
			Matrix2D.Multiply(ref inverse, ref local, out local);
			local.X += TransformModel.origin.X;
			local.Y += TransformModel.origin.Y;
			return local;
		}

		public void SendEvent(Event e)
		{
			if (!BlockEvents && Visible)
				ProcessEvent(e);
		}

		/// <summary>
		/// The top-most child (last in draw order) gets the event first; delivery stops once it is
		/// accepted, and the node itself handles only an event that no child accepted.
		/// </summary>
		protected virtual void ProcessEvent(Event e)
		{
			var children = _drawableCollection.Components;
			var items = children.Collection;
			for (int i = children.Count - 1; i >= 0 && !e.IsAccepted; --i)
				items[i].SendEvent(e);
			if (!e.IsAccepted)
				DispatchEvent(e);
		}

		public virtual void DispatchEvent(Event e)
		{
		}

		/// <summary>
		/// Restarts the state machines of the whole subtree.
		/// </summary>
		public virtual void RestartStateMachine()
		{
			var children = _children.All;
			for (int i = 0; i < children.Count; i++)
				children[i].RestartStateMachine();
		}

		/// <summary>
		/// A root node updates against the identity model with no custom models.
		/// </summary>
		public override void Update(GameTime time)
		{
			Update(time, TransformModel.Identity, null);
		}

		public virtual void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
		{
			TransformModel.CalculateWorldParams(ParentTransformModel ?? transformModel);

			if (Pulser != null)
			{
				Pulser.TimeScale = TransformModel.worldTimeScale;
				Game.PulserPass.Add(Pulser);
			}

			ProcessedCustomModels = ProcessCustomModels(customModels);

			var collection = _updateableCollection.Components;
			var list = collection.Collection;
			for (int i = 0; i < collection.Count; ++i)
				list[i].Update(time, TransformModel, ProcessedCustomModels);
		}

		/// <summary>
		/// The models handed to the children; by default the parent's, unchanged.
		/// </summary>
		protected virtual ModelCollection ProcessCustomModels(ModelCollection customModels)
		{
			return customModels;
		}

		public override void Draw(GameTime time, Batcher batcher)
		{
			var children = _drawableCollection.Components;
			var items = children.Collection;
			for (int i = 0; i < children.Count; ++i)
				items[i].Draw(time, batcher);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			var children = _children.All;
			for (int i = 0; i < children.Count; i++)
				children[i].Initialize();
		}

		protected override void OnDeinitialize()
		{
			var children = _children.All;
			for (int i = 0; i < children.Count; i++)
				children[i].Deinitialize();
			base.OnDeinitialize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				var children = _children.All;
				while (children.Count > 0)
					_children.Remove(children[children.Count - 1], ComponentRemoveMode.Dispose);
			}
			base.Dispose(disposing);
		}
	}
}
