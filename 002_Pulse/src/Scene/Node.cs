/*
 * A scene node that can carry its own render states and an optional state machine, and that reacts
 * to touches. Each render-state setter keeps a bit in StatesFlags in step with its field. Draw
 * pushes the states onto the batcher around the whole subtree only when at least one bit is set.
 * DrawInOrder draws children with negative DrawOrder first, then the node itself, then the
 * remaining children. Touch events hit-tested against TouchableArea go first to OnTouch and then
 * to TouchEvent subscribers, and scripts reach the state machine through the SendSMEvent methods
 * in MethodMap.
 */
using System;
using System.Collections.Generic;
using Pulse.Actions;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;
using Pulse.Renderers;
using Pulse.Utils;

namespace Pulse.Scene
{
    public class Node : BaseNode
    {
        /// <summary>
        /// One bit per render-state field; a bit is set while its field is non-null, so Draw only
        /// has to test the whole mask against zero.
        /// </summary>
        [Flags]
        protected enum States
        {
            BlendState = 0x01,
            SamplerState = 0x02,
            RasterState = 0x04,
            StencilState = 0x08,
            ProjectionState = 0x10,
            Effect = 0x20,
        }

        /// <summary>
        /// Built once when the type initialises: RegisterProperties adds the Node entries and then
        /// chains to BaseNode, so the map holds both levels.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());
        public static readonly MethodMap MethodMap = RegisterMethods(new MethodMap());

        /// <summary>
        /// Created lazily by Actions, so HaveActions reports whether the dictionary exists, not
        /// whether it holds any action.
        /// </summary>
        Dictionary<String, AbstractAction> _actionDictionary;
        BaseState _stateMachine;

        ProjectionState _projectionState;
        BlendState _blendState;
        SamplerState _samplerState;
        RasterizerState _rasterState;
        StencilState _stencilState;
        Effect _effect;
        /// <summary>
        /// Cleared at the start of every DrawInOrder and set only by EndDrawMeasurement, which
        /// exists only in Profile builds.
        /// </summary>
        bool _interruptBatch;

        protected States StatesFlags;

        public readonly IContentManager ContentManager;
        public event Action<Effect> EffectChanged;
        public event Action<Node, AbstractTouchEvent> TouchEvent;

        public bool IsTouchable;
        public Rectangle TouchableArea;

        public Node(Game game, IContentManager manager) : base(game)
        {
            ContentManager = manager;
            StatesFlags = 0;
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        public override MethodMap GetMethodMap()
        {
            return MethodMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            // Each entry pairs a script-visible name with a setter, a getter and a default value.
            map.Register("TouchArea", (Node o, Rectangle v) => { o.TouchableArea = v; }, (o) => o.TouchableArea, new Rectangle());
            map.Register("Touchable", (Node o, bool v) => { o.IsTouchable = v; }, (o) => o.IsTouchable, false);
            return BaseNode.RegisterProperties(map);
        }

        protected static MethodMap RegisterMethods(MethodMap map)
        {
            // Wraps the string in a ParamEvent and sends it to the state machine at once; the node
            // must already have a StateMachine assigned.
            map.Register("SendSMEvent", (Node node, String p) =>
            {
                node._stateMachine.SendEvent(new ParamEvent<String>(p));
            });
            map.Register("SendSMEventAsync", (Node node, String p) =>
            {
                // Defers the same send through ContextMarshaller on the node's Game, so
                // _stateMachine is read when the deferred call runs, not when the method is
                // invoked.
                ContextMarshaller.MarshalAsync(node.Game, () =>
                {
                    node._stateMachine.SendEvent(new ParamEvent<String>(p));
                });
            });
            return BaseNode.RegisterMethods(map);
        }

        public ProjectionState ProjectionState
        {
            get { return _projectionState; }
            set
            {
                // Storing null clears the bit, so Draw stops pushing states once every state is
                // removed.
                _projectionState = value;
                if (value != null)
                    StatesFlags |= States.ProjectionState;
                else StatesFlags &= (~States.ProjectionState);
            }
        }

        public BlendState BlendState
        {
            get { return _blendState; }
            set
            {
                _blendState = value;
                if (value != null)
                    StatesFlags |= States.BlendState;
                else StatesFlags &= (~States.BlendState);
            }
        }

        public SamplerState SamplerState
        {
            get { return _samplerState; }
            set
            {
                _samplerState = value;
                if (value != null)
                    StatesFlags |= States.SamplerState;
                else StatesFlags &= (~States.SamplerState);
            }
        }

        public RasterizerState RasterizerState
        {
            get { return _rasterState; }
            set
            {
                _rasterState = value;
                if (value != null)
                    StatesFlags |= States.RasterState;
                else StatesFlags &= (~States.RasterState);
            }
        }

        public StencilState StencilState
        {
            get { return _stencilState; }
            set
            {
                _stencilState = value;
                if (value != null)
                    StatesFlags |= States.StencilState;
                else StatesFlags &= (~States.StencilState);
            }
        }

        public bool IsInterruptBatch
        {
            get { return _interruptBatch; }
        }

        public Effect Effect
        {
            get { return _effect; }
            set
            {
                // Assigning the current effect again does nothing, so EffectChanged fires only on
                // a real change and receives the new value, which may be null.
                if (_effect != value)
                {
                    _effect = value;
                    if (value != null)
                        StatesFlags |= States.Effect;
                    else StatesFlags &= (~States.Effect);

                    if (EffectChanged != null)
                        EffectChanged(_effect);
                }
            }
        }

        public bool HaveActions
        {
            // Becomes true as soon as Actions is read, even if no action is ever added.
            get { return !(_actionDictionary == null); }
        }

        public Dictionary<String, AbstractAction> Actions
        {
            get { return _actionDictionary ?? (_actionDictionary = new Dictionary<string, AbstractAction>()); }
        }

        /// <summary>
        /// BaseNode.FindById, typed as Node: a found node of another kind gives null.
        /// </summary>
        public new Node FindById(string id)
        {
            return base.FindById(id) as Node;
        }

        public BaseState StateMachine
        {
            get { return _stateMachine; }
            set
            {
                // FramePulse is copied only at assignment, so the machine keeps the pulse this
                // node had at that moment.
                _stateMachine = value;
                if (_stateMachine != null)
                    _stateMachine.FramePulse = FramePulse;
            }
        }

        public bool IsInPoint(Point point)
        {
            return IsInPoint(point, TouchableArea);
        }

        public override void DispatchEvent(Event e)
        {
            // Non-touch events and untouchable nodes are dropped here without calling
            // base.DispatchEvent.
            if (IsTouchable)
            {
                var touchEvent = e as AbstractTouchEvent;
                // IsInPoint tests the touch location against TouchableArea, so an empty area set
                // through the TouchArea property controls what counts as a hit.
                if (touchEvent != null && IsInPoint(touchEvent.Touch.Location))
                {
                    // The subclass hook runs before external TouchEvent subscribers see the same
                    // event.
                    OnTouch(touchEvent);
                    DoTouchEvent(touchEvent);
                }
            }
        }

        protected override void OnInitialize()
        {
            // Base initialisation completes before the state machine starts.
            base.OnInitialize();
            if (StateMachine != null)
                StateMachine.Start();
        }

        public override void RestartStateMachine()
        {
            // This node's machine restarts before base.RestartStateMachine runs.
            if (StateMachine != null)
                StateMachine.Restart();
            base.RestartStateMachine();
        }

        protected virtual void OnTouch(AbstractTouchEvent e)
        {
        }

        protected void DoTouchEvent(AbstractTouchEvent ev)
        {
            if (TouchEvent != null)
                TouchEvent(this, ev);
        }

        public override void Draw(GameTime time, Batcher batcher)
        {
            // With no state bits set, the push and pop are skipped and the subtree draws under
            // whatever states the parent pushed.
            if (StatesFlags != 0)
            {
                if (_effect != null)
                {
                    // The custom models write their parameters into the effect before it is
                    // pushed, so the batcher receives an effect that already carries them.
                    if (ProcessedCustomModels != null)
                        ProcessedCustomModels.ApplyEffectParams(_effect);
                }

                batcher.PushStates(_blendState, _samplerState, _rasterState, _stencilState, _projectionState, _effect);
                DrawInOrder(time, batcher);
                // Pops exactly what was pushed above, so later siblings do not inherit this node's
                // states.
                batcher.PopStates();
            }
            else
                DrawInOrder(time, batcher);
        }

        /// <summary>
        /// Relies on the children being sorted by DrawOrder: with orders -2, -1, 0 and 3, the first
        /// loop draws two children and breaks at i = 2, the node draws itself, then the second loop
        /// continues from i = 2.
        /// </summary>
        protected virtual void DrawInOrder(GameTime time, Batcher batcher)
        {
            _interruptBatch = false;
            var children = DrawableCollection.Components;
            if (children.Count > 0)
            {
                var items = children.Collection;
                int i;
                for (i = 0; i < children.Count; ++i)
                {
                    var child = items[i];
                    if (child.DrawOrder >= 0)
                        break;

                    child.Draw(time, batcher);
                }

                int bDc = 0;
                DrawSelf(time, batcher);
                DebugDraw(batcher, this);

                for (; i < children.Count; ++i)
                    items[i].Draw(time, batcher);
            }
            else
            {
                // With no children, the DEBUG outlines for the bounds and the touch area are drawn
                // as well.
                int bDc = 0;
                DrawSelf(time, batcher);
                DebugDraw(batcher, this);
                DebugDrawBounds(batcher);
                DebugDrawTouchArea(batcher);
            }
        }

        /// <summary>
        /// Calls are compiled in only when the Profile symbol is defined; records the device's
        /// current draw-call count into drawCalls.
        /// </summary>
        [System.Diagnostics.Conditional("Profile")]
        protected void BeginBatchMeasurement(ref int drawCalls)
        {
            drawCalls = GraphicsDevice.Info.DrawCallsCount;
        }

        /// <summary>
        /// Marks this node as having issued draw calls since the matching BeginBatchMeasurement
        /// when the counter has grown.
        /// </summary>
        [System.Diagnostics.Conditional("Profile")]
        protected void EndDrawMeasurement(ref int drawCalls)
        {
            _interruptBatch = GraphicsDevice.Info.DrawCallsCount > drawCalls;
        }

        /// <summary>
        /// Hook for a subclass's own content; it runs between the negative-order children and the
        /// rest.
        /// </summary>
        protected virtual void DrawSelf(GameTime time, Batcher batcher)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        void DebugDraw(Batcher batcher, object obj)
        {
            if (Dev.DebugOptions.TargetObject != null && obj == Dev.DebugOptions.TargetObject)
            {
            }
        }

        /// <summary>
        /// Draws TouchableArea as a 1x1 tinted texture stretched over the area, and only when the
        /// area is non-empty and DrawTouchArea is enabled.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugDrawTouchArea(Batcher batcher)
        {
            if (!TouchableArea.IsEmpty && Dev.DebugOptions.DrawTouchArea)
            {
                var cDescription = new TextureDescription
                {
                    Color = new Color(255, 155, 155, 155),
                    Size = new Size(1, 1),
                    Premultiplied = true
                };
                Texture2D cTexture = RenderSupport.TextureManager.GetResource(cDescription);
                // The rectangle starts at the world position and takes the area's size; the area's
                // own X and Y offset is then passed through the world transform and added, e.g. an
                // offset (10, 5) under an identity transform at (100, 200) gives (110, 205).
                RectangleF drawRect = new RectangleF(TransformModel.worldPosition.X, TransformModel.worldPosition.Y, TouchableArea.Width, TouchableArea.Height);
                Vector2D ptrOffset = new Vector2D(TouchableArea.X, TouchableArea.Y);
                Matrix2D.Multiply(ref TransformModel.worldTransform, ref ptrOffset, out ptrOffset);
                drawRect.X += ptrOffset.X;
                drawRect.Y += ptrOffset.Y;
                var quadBatcher = batcher.UseQuadBatcher();
                // One quad is reserved because the whole area is a single stretched texture.
                quadBatcher.PrepareBatch(cTexture, 1);

                TextureHelper.AddTexture(cTexture, drawRect, Rectangle.Empty, TransformModel.origin, TransformModel.worldTransform, Color.White, quadBatcher);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugDrawBounds(Batcher batcher)
        {
            // Outlines BoundingRect with a closed polyline through its four corners back to the
            // start, only when the rectangle is non-empty and DrawBounds is enabled.
            if (!BoundingRect.IsEmpty && Dev.DebugOptions.DrawBounds)
            {
                var outlineDescr = new TextureDescription
                {
                    Color = new Color(255, 255, 0, 33),
                    Size = new Size(1, 1),
                    Premultiplied = true
                };
                Texture2D outlineTexture = RenderSupport.TextureManager.GetResource(outlineDescr);
                Graphics.Primitives.Polyline polyline = new Graphics.Primitives.Polyline(3, true,
                    new PolylineDataItem(new Vector2D(BoundingRect.X, BoundingRect.Y)),                                                     //LeftTop
                    new PolylineDataItem(new Vector2D(BoundingRect.X, BoundingRect.Y + BoundingRect.Height)),                               //LeftBot
                    new PolylineDataItem(new Vector2D(BoundingRect.X + BoundingRect.Width, BoundingRect.Y + BoundingRect.Height)),           //RightBot
                    new PolylineDataItem(new Vector2D(BoundingRect.X + BoundingRect.Width, BoundingRect.Y)),                                //RightTop
                    new PolylineDataItem(new Vector2D(BoundingRect.X, BoundingRect.Y)));                                                    //LeftTop
                IQuadBatcher quadBatcher = batcher.UseQuadBatcher();
                // Length >> 2 divides the vertex count by four, one quad per four vertices, e.g.
                // 16 vertices reserve 4 quads.
                quadBatcher.PrepareBatch(outlineTexture, polyline.Vertices.Length >> 2);

                QuadHelper.AddQuads(TransformModel.worldPosition, polyline.Vertices, polyline.Vertices.Length >> 2, TransformModel.origin, TransformModel.worldTransform, Color.White, batcher.UseQuadBatcher());
            }
        }
    }

}
