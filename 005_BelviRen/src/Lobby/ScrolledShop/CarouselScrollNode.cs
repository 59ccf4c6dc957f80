/*
 * Horizontal carousel of four items spaced one item width apart. A swipe shifts the carousel by
 * exactly one width with an eased animation. DispatchEvent limits touches to the touchable area
 * and starts a SpeedInterpolation once a drag passes the threshold. Update steps that
 * interpolation and passes each frame's increment to OnChangePosition, which moves every item,
 * wraps far items to the opposite end and writes the positions back. _cache holds each item's
 * current position between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common.Lobby.ScrolledShop;

namespace BelviRen.Lobby.ScrolledShop {
	public class CarouselScrollNode : ScrollNode {
		/// <summary>
		/// Number of items InitContent creates, at indices (0,0) through (0,3).
		/// </summary>
		private const int _itemsCount = 4;
		
		private IDataViewBinding _binding;
		private AbstractModel _dataModel;
		
		private Size _itemSize;
		
		private Dictionary<Index, Vector2D> _cache = new Dictionary<Index, Vector2D>();

		private const float STEP = 10;
		
		/// <summary>
		/// Drag distance a move must exceed to start a swipe. The constructor replaces it with 10%
		/// of the projection width, e.g. 72 for a width of 720.
		/// </summary>
		private float _moveThreshold = 50;
		
		private SpeedInterpolation _interpolate;

		/// <summary>
		/// Interpolated value already applied. Update subtracts it from the current value to get
		/// this frame's increment.
		/// </summary>
		private  Vector2D _delta = Vector2D.Zero;
		
		public CarouselScrollNode(Game game, Size contentSize) : base (game, contentSize)
		{
	        _moveThreshold = (int)game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Width * 0.1f;

		}
		
		public bool IsMoving {
			get {
				return _interpolate != null && !_interpolate.IsDone;
			}
		}
		
		public AbstractModel DataModel
		{
			get {
				return _dataModel;
			}
			
			set {
				_dataModel = value;
				InitContent();
			}
		}
		
		public IDataViewBinding Binding {
			get {
				return _binding;
			}
			set {
				_binding = value;
			}
		}
		protected override void OnInitialize ()
		{
			
		}
		
		protected override void OnDeinitialize ()
		{
			
		}
		
		public override void DispatchEvent(Event e) {
			var touch = e as AbstractTouchEvent;
			if (touch != null) {
				// Converts the touch to node-local coordinates. Touches outside TouchableArea
				// reach neither the swipe logic nor the base class.
				var pos = new Vector2D(touch.Touch.Location.X, touch.Touch.Location.Y) - TransformModel.WorldPosition;
				if(!TouchableArea.Contains(new Point((int)pos.X, (int)pos.Y)))
				{
					return;
				}
			}
			
			var moveEvent = e as MoveEvent;
			if (moveEvent != null) {
				// A leftward drag gives direction -1, so content slides one width left. A drag
				// that arrives while an animation is running is ignored.
				int delta = moveEvent.MoveTouch.Location.X - moveEvent.Touch.Location.X;
				if (Math.Abs(delta) > _moveThreshold) {
					if (!IsMoving) {
						var direction = 0;
						if (delta < 0)
							direction = -1;
						else
							direction = 1;
						_interpolate = new SpeedInterpolation(
							50f, Vector2D.Zero, new Vector2D(_itemSize.Width * direction, 0),
							Vector2D.LinearInterpolation,
							Pulse.Tweeners.Sine.EaseOut);
					}
				}
			}
			
			base.DispatchEvent(e);
		}

		public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
		{
			if (_interpolate != null)
			{
				_interpolate.Step(1);
				// Applies the increment since the last frame. Values of 40 then 100 give offsets
				// of 40 then 60, which add up to the full width, so items stop exactly one width
				// away.
				var m = new Vector2D(_interpolate.Value.X - _delta.X, 0);
				if (_interpolate.IsDone)
				{
					OnChangePosition(m);
					_delta = Vector2D.Zero;
					_interpolate = null;
				}
				else
				{
					_delta = _interpolate.Value;
					OnChangePosition(m);
				}
			}
			
			base.Update(time, transformModel, customModels);
		}

		void InitContent()
		{
			Vector2D position = TransformModel.Position;
			
			for (int i = 0; i < _itemsCount; i++)
			{
				Index index = new Index(0, i);
				// CreateItemContext runs for every index, but views are added only the first time
				// an index is seen, so assigning DataModel again does not duplicate content.
				ScrollItemContext context = Binding.CreateItemContext(index, DataModel.Data(index));
				if(!_cache.ContainsKey(index))
				{
					_cache.Add(index, position);
					
					// Ends up as the size of the last newly added item, and all spacing assumes
					// every item has this width.
					_itemSize = context.ScrollItem.ItemSize;
					
					foreach(var view in context.ScrollItem.Views)
					{
						view.TransformModel.Position = position;
						AddContent(view);
					}
					// Each item is placed one item width to the right of the one before it.
					position.X += _itemSize.Width;
				}
			}
		}
		
		public void ScrollToItem(int index)
		{
			if(_dataModel != null)
			{
				// The shift is relative to the current positions: with width 100, ScrollToItem(2)
				// moves everything 200 left from wherever it is now.
				OnChangePosition(new Vector2D(-1 * _itemSize.Width * index, 0));
			}
		}
		
		void OnChangePosition(Vector2D offset)
		{
			var items = _cache;
			
			// First pass shifts each item's views and records the result in the cache; for an item
			// with several views, the last view's position is the one stored.
			for (int i = 0; i < items.Count; i++)
			{
				Index index = items.Keys.ToList()[i]; // индекс элемента

				
				ScrollItemContext context = Binding.CreateItemContext(index, DataModel.Data(index));
				foreach(var ch in context.ScrollItem.Views)
				{
					var newPosition = new Vector2D(ch.TransformModel.Position.X +offset.X, ch.TransformModel.Position.Y + offset.Y);
					
					// Чтобы графика не плыла 
					if(Math.Abs(0f - newPosition.X)<=0.001)
						newPosition = new Vector2D(0f, newPosition.Y);
					
					ch.TransformModel.Position = newPosition;
			
					// Обновляем в кеше
					items[index] = newPosition;
				}
				
			}
			
			for (int i = 0; i < items.Count; i++)
			{
				Index index = items.Keys.ToList()[i]; // индекс элемента
				Vector2D value = items[index];
			
			
				
				// Модифицируем контетнт,
				
				float threshold = _itemSize.Width * 3 + TouchableArea.X;
				// An item whose |X| reaches three widths plus TouchableArea.X jumps one width past
				// the opposite end. With width 100, area X 0 and items at -300, -200, -100 and 0,
				// the item at -300 moves to 0 + 100 = 100. Items past the right side go left of
				// the leftmost instead.
				if (Math.Abs(value.X) >= threshold)
				{
					var values = items.Values.ToList();
					Vector2D rightmost = values.First();
					Vector2D leftmost = values.First();
					
					for(int i4 = 0; i4 < values.Count; i4++)
					{
						var temp = values[i4];
						
						if(temp.X >= rightmost.X)
							rightmost = temp;
						
						if(temp.X <= leftmost.X)
							leftmost = temp;
					}
					
					int direction = 1;
					Vector2D toChange = rightmost;
					
					if (value.X > 0)
					{
						direction = -1;
						toChange = leftmost;
					}
					float newX = direction * _itemSize.Width + toChange.X;
					value = new Vector2D(newX, value.Y);
					items[index] = value;
				}
			}
			
			// Final pass writes each cached, possibly wrapped, position to all of that item's
			// views, so they all end at the same point.
			for (int i = 0; i < items.Count; i++)
			{
				Index index = items.Keys.ToList()[i]; // индекс элемента
				
		
				ScrollItemContext context = Binding.CreateItemContext(index, DataModel.Data(index));
				foreach(var ch in context.ScrollItem.Views)
				{
					Vector2D value = items[index];
					
					ch.TransformModel.Position = value;
				}
			}
			
			_cache = items;
		}
	}
}
