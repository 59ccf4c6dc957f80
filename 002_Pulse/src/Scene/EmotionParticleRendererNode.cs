/*
 * Hosts a particle system as a scene node and exposes its emitter settings by name through the
 * node's property and method maps. The system is created with the game's random source. It is
 * started on initialization, cleared on deinitialization, advanced in Update and drawn in
 * DrawSelf. Every registered property reads and writes whatever the Emitter field holds at call
 * time, so assigning RootLayer redirects all of them to that layer's emitter. Update can take a
 * reference position from the custom models and passes the node's world position relative to it,
 * and drawing hands the same reference back to the renderer.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Particles.Emotion;

namespace Pulse.Scene
{
    public class EmotionParticleRendererNode : Node
    {
        /// <summary>
        /// Target of every registered property. It starts as a standalone emitter and is replaced
        /// by the root layer's emitter when RootLayer is set, so values set before that assignment
        /// stay on the old object.
        /// </summary>
        protected Emitter Emitter;
        private readonly EmotionParticleSystem _particleSystem;
        /// <summary>
        /// Offset subtracted from the world position before the particle step and passed to Render.
        /// It stays zero until a TransformModel is found under key 1 of the custom models, and it
        /// keeps its last value when later updates find none.
        /// </summary>
        private Vector2D _referencePosition = Vector2D.Zero;

        public EmotionParticleRendererNode(Game game, IContentManager manager) : base(game, manager)
        {
            Emitter = new Emitter();
            // The particle system draws its randomness from the game's shared random source.
            _particleSystem = new EmotionParticleSystem(game.Random);
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        public override MethodMap GetMethodMap()
        {
            return MethodMap;
        }

        /// <summary>
        /// Adds Reset under the name "Reset", then lets Node add its own methods to the same map,
        /// so the result holds both sets.
        /// </summary>
        protected static MethodMap RegisterMethods(MethodMap map)
        {
            map.Register<EmotionParticleRendererNode>("Reset", o => o.Reset());
            return Node.RegisterMethods(map);
        }

        /// <summary>
        /// Both maps are built once in static initialization and hide Node's maps with 'new';
        /// GetPropertyMap and GetMethodMap return them, and they include Node's entries as well.
        /// </summary>
        public static new readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());
        public static new readonly MethodMap MethodMap = RegisterMethods(new MethodMap());
        /// <summary>
        /// Registers each emitter setting under a string key with a setter, a getter and a default.
        /// Duration defaults to -1, while every other entry defaults to zero or its type's default.
        /// Each lambda dereferences o.Emitter when it runs, so it follows the current emitter
        /// rather than the one present at registration.
        /// </summary>
        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<EmotionParticleRendererNode, float>("Duration", (o, v) => o.Emitter.Duration = v, o => o.Emitter.Duration, -1.0f);
            map.Register<EmotionParticleRendererNode, float>("EmissionRate", (o, v) => o.Emitter.EmissionRate = v, o => o.Emitter.EmissionRate, 0.0f);
            map.Register<EmotionParticleRendererNode, Vector2D>("EmitPos", (o, v) => o.Emitter.EmitterPosition = v, o => o.Emitter.EmitterPosition, default(Vector2D));
            map.Register<EmotionParticleRendererNode, Vector2D>("PosVariance", (o, v) => o.Emitter.PositionVariance = v, o => o.Emitter.PositionVariance, default(Vector2D));
            map.Register<EmotionParticleRendererNode, Vector2D>("DirectionOrigin", (o, v) => o.Emitter.DirectionOrigin = v, o => o.Emitter.DirectionOrigin, default(Vector2D));
            map.Register<EmotionParticleRendererNode, float>("EmitAngle", (o, v) => o.Emitter.Angle = v, o => o.Emitter.Angle, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("AngleVariance", (o, v) => o.Emitter.AngleVariance = v, o => o.Emitter.AngleVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("LifeTime", (o, v) => o.Emitter.LifeTime = v, o => o.Emitter.LifeTime, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("LifeTimeVariance", (o, v) => o.Emitter.LifeTimeVariance = v, o => o.Emitter.LifeTimeVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, Vector2D>("Gravity", (o, v) => o.Emitter.Gravity = v, o => o.Emitter.Gravity, default(Vector2D));
            map.Register<EmotionParticleRendererNode, float>("Viscosity", (o, v) => o.Emitter.Viscosity = v, o => o.Emitter.Viscosity, 0.0f);
            map.Register<EmotionParticleRendererNode, Vector2D>("MagneticPoint", (o, v) => o.Emitter.MagneticPoint = v, o => o.Emitter.MagneticPoint, default(Vector2D));
            map.Register<EmotionParticleRendererNode, float>("MagneticForce", (o, v) => o.Emitter.MagneticForce = v, o => o.Emitter.MagneticForce, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("StartRotate", (o, v) => o.Emitter.StartRotate = v, o => o.Emitter.StartRotate, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("StartRotateVariance", (o, v) => o.Emitter.StartRotateVariance = v, o => o.Emitter.StartRotateVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("EndRotate", (o, v) => o.Emitter.EndRotate = v, o => o.Emitter.EndRotate, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("EndRotateVariance", (o, v) => o.Emitter.EndRotateVariance = v, o => o.Emitter.EndRotateVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("Speed", (o, v) => o.Emitter.Speed = v, o => o.Emitter.Speed, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("SpeedVariance", (o, v) => o.Emitter.SpeedVariance = v, o => o.Emitter.SpeedVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("TangentialAccel", (o, v) => o.Emitter.TangentialAccel = v, o => o.Emitter.TangentialAccel, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("TangentialAccelVariance", (o, v) => o.Emitter.TangentialAccelVariance = v, o => o.Emitter.TangentialAccelVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("RadialAccel", (o, v) => o.Emitter.RadialAccel = v, o => o.Emitter.RadialAccel, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("RadialAccelVariance", (o, v) => o.Emitter.RadialAccelVariance = v, o => o.Emitter.RadialAccelVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, Vector2D>("StartSize", (o, v) => o.Emitter.StartSize = v, o => o.Emitter.StartSize, default(Vector2D));
            map.Register<EmotionParticleRendererNode, Vector2D>("StartSizeVariance", (o, v) => o.Emitter.StartSizeVariance = v, o => o.Emitter.StartSizeVariance, default(Vector2D));
            map.Register<EmotionParticleRendererNode, Vector2D>("EndSize", (o, v) => o.Emitter.EndSize = v, o => o.Emitter.EndSize, default(Vector2D));
            map.Register<EmotionParticleRendererNode, Vector2D>("EndSizeVariance", (o, v) => o.Emitter.EndSizeVariance = v, o => o.Emitter.EndSizeVariance, default(Vector2D));
            map.Register<EmotionParticleRendererNode, ColorF>("StartColor", (o, v) => o.Emitter.StartColor = v, o => o.Emitter.StartColor, default(ColorF));
            map.Register<EmotionParticleRendererNode, ColorF>("StartColorVariance", (o, v) => o.Emitter.StartColorVariance = v, o => o.Emitter.StartColorVariance, default(ColorF));
            map.Register<EmotionParticleRendererNode, ColorF>("EndColor", (o, v) => o.Emitter.EndColor = v, o => o.Emitter.EndColor, default(ColorF));
            map.Register<EmotionParticleRendererNode, ColorF>("EndColorVariance", (o, v) => o.Emitter.EndColorVariance = v, o => o.Emitter.EndColorVariance, default(ColorF));
            map.Register<EmotionParticleRendererNode, float>("StartFrame", (o, v) => o.Emitter.StartFrame = v, o => o.Emitter.StartFrame, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("StartFrameVariance", (o, v) => o.Emitter.StartFrameVariance = v, o => o.Emitter.StartFrameVariance, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("FrameSpeed", (o, v) => o.Emitter.FrameSpeed = v, o => o.Emitter.FrameSpeed, 0.0f);
            map.Register<EmotionParticleRendererNode, float>("FrameSpeedVariance", (o, v) => o.Emitter.FrameSpeedVariance = v, o => o.Emitter.FrameSpeedVariance, 0.0f);
            return Node.RegisterProperties(map);
        }

        public Layer RootLayer
        {
            get { return _particleSystem.RootLayer; }
            // The layer's emitter becomes the target of all registered properties; a null value
            // throws a NullReferenceException on value.Emitter after RootLayer has already been
            // assigned to the system.
            set { _particleSystem.RootLayer = value; Emitter = value.Emitter; }
        }

        public Emitter RootEmitter { get { return Emitter; } }

        /// <summary>
        /// Restarts the particle system with the same Begin call made on initialization, and can be
        /// invoked by name through the method map.
        /// </summary>
        public void Reset()
        {
            if (_particleSystem != null)
            {
                _particleSystem.Begin();
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _particleSystem.Begin();
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();
            // Clear runs after the base deinitialization; Begin in OnInitialize is what starts the
            // system again.
            _particleSystem.Clear();
        }

        public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
        {
            // Custom models are optional, and when they are absent the reference position keeps
            // its previous value.
            if (customModels != null)
            {
                TransformModel model = customModels.GetModel<TransformModel>(1);
                if (model != null)
                {
                    _referencePosition = model.worldPosition;
                }
            }
            // The base update runs before the particle step, which then reads TransformModel's
            // world values.
            base.Update(time, transformModel, customModels);
            // The emission position is relative to the reference: a world position of (120, 40)
            // with a reference of (100, 40) gives (20, 0). Elapsed time is passed as float
            // milliseconds.
            _particleSystem.Update(TransformModel.worldPosition - _referencePosition, TransformModel.Origin, TransformModel.worldTransform, (float)time.ElapsedTime.TotalMilliseconds);
        }

        protected override void DrawSelf(GameTime time, Batcher batcher)
        {
            // Render gets the reference position that Update subtracted, along with the world
            // transform and world color.
            _particleSystem.Render(_referencePosition, TransformModel.worldTransform, TransformModel.worldColor, batcher);
        }
    }
}
