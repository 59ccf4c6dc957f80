/*
 * Wraps a particle system and its renderer as a scene node, and exposes the system's emitter
 * settings as named properties and a Reset method through static maps built once per class.
 * Initialization loads the optional sprite sheet and starts the system. Each Update reads a
 * reference transform from the custom models, places the emitter relative to it, and advances the
 * simulation by the elapsed milliseconds. DrawSelf then renders the particles with the same
 * reference position and the node's world color.
 */
using System;

using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Scene;

namespace Pulse.Scene
{
    public class ParticleNode : Node
    {
        /// <summary>
        /// Built once when the class is initialized, and GetPropertyMap returns this shared
        /// instance for every ParticleNode, so the registrations below apply to all of them.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        /// <summary>
        /// Holds Reset plus whatever Node.RegisterMethods adds, and is likewise shared by all
        /// instances.
        /// </summary>
        public static readonly MethodMap MethodMap = RegisterMethods(new MethodMap());

        /// <summary>
        /// Created in the constructor around the same ParticleSystem, so it draws whatever that
        /// system holds after Step.
        /// </summary>
        public readonly Pulse.Renderers.ParticleRenderer ParticleRenderer;

        /// <summary>
        /// World position of the TransformModel found in slot 1 of the custom models; it stays Zero
        /// until such a model arrives and keeps its last value when one stops arriving.
        /// </summary>
        private Vector2D _referencePosition = Vector2D.Zero;

        public readonly Pulse.Particles.AbstractParticleSystem ParticleSystem;

        /// <summary>
        /// Read only in OnInitialize, so a change after initialization has no effect until the node
        /// is initialized again.
        /// </summary>
        public string SpriteName;



        public ParticleNode(Game game, IContentManager manager) : base(game, manager)
        {
            ParticleSystem = new Pulse.Particles.ParticleSystem(game.Random, 0);
            // The renderer is handed the system here, so ParticleSystem must be assigned on the
            // line before.
            ParticleRenderer = new Pulse.Renderers.ParticleRenderer(ParticleSystem);
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        public override MethodMap GetMethodMap()
        {
            return MethodMap;
        }

        protected static MethodMap RegisterMethods(MethodMap map)
        {
            // The lambda receives the node already typed as ParticleNode; Node's own methods are
            // added after this entry into the same map, which is then returned.
            map.Register<ParticleNode>("Reset", (o) => o.Reset());
            return Node.RegisterMethods(map);
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            // Particle system properties
            map.Register<ParticleNode, int>("MaxCount", (o, v) => o.ParticleSystem.MaxParticlesCount = v, (o) => o.ParticleSystem.MaxParticlesCount);
            // SpriteName is the one entry stored on the node itself; every other setting forwards
            // straight to a ParticleSystem field.
            map.Register<ParticleNode, string>("SpriteName", (o, v) => o.SpriteName = v, (o) => o.SpriteName);
            map.Register<ParticleNode, float>("Duration", (o, v) => o.ParticleSystem.Duration = v, (o) => o.ParticleSystem.Duration, -1.0f);
            map.Register<ParticleNode, float>("EmissionRate", (o, v) => o.ParticleSystem.EmissionRate = v, (o) => o.ParticleSystem.EmissionRate);

            map.Register<ParticleNode, Vector2D>("EmitPos", (o, v) => o.ParticleSystem.EmitterPosition = v , (o) => o.ParticleSystem.EmitterPosition);
            map.Register<ParticleNode, Vector2D>("PosVariance", (o, v) => o.ParticleSystem.PositionVariance = v, (o) => o.ParticleSystem.PositionVariance);
            map.Register<ParticleNode, float>("EmitAngle", (o, v) => o.ParticleSystem.Angle = v, (o) => o.ParticleSystem.Angle);
            map.Register<ParticleNode, float>("AngleVariance", (o, v) => o.ParticleSystem.AngleVariance = v, (o) => o.ParticleSystem.AngleVariance);
            map.Register<ParticleNode, float>("LifeTime", (o, v) => o.ParticleSystem.LifeTime = v, (o) => o.ParticleSystem.LifeTime);
            map.Register<ParticleNode, float>("LifeTimeVariance", (o, v) => o.ParticleSystem.LifeTimeVariance = v, (o) => o.ParticleSystem.LifeTimeVariance);
            map.Register<ParticleNode, Vector2D>("Gravity", (o, v) => o.ParticleSystem.Gravity = v, (o) => o.ParticleSystem.Gravity);

            map.Register<ParticleNode, float>("StartRotate", (o, v) => o.ParticleSystem.StartRotate = v, (o) => o.ParticleSystem.StartRotate);
            map.Register<ParticleNode, float>("StartRotateVariance", (o, v) => o.ParticleSystem.StartRotateVariance = v, (o) => o.ParticleSystem.StartRotateVariance);
            map.Register<ParticleNode, float>("EndRotate", (o, v) => o.ParticleSystem.EndRotate = v, (o) => o.ParticleSystem.EndRotate);
            map.Register<ParticleNode, float>("EndRotateVariance", (o, v) => o.ParticleSystem.EndRotateVariance = v, (o) => o.ParticleSystem.EndRotateVariance);
            map.Register<ParticleNode, float>("Speed", (o, v) => o.ParticleSystem.Speed = v, (o) => o.ParticleSystem.Speed);
            map.Register<ParticleNode, float>("SpeedVariance", (o, v) => o.ParticleSystem.SpeedVariance = v, (o) => o.ParticleSystem.SpeedVariance);
            map.Register<ParticleNode, float>("TangentialAccel", (o, v) => o.ParticleSystem.TangentialAccel = v, (o) => o.ParticleSystem.TangentialAccel);
            map.Register<ParticleNode, float>("TangentialAccelVariance", (o, v) => o.ParticleSystem.TangentialAccelVariance = v, (o) => o.ParticleSystem.TangentialAccelVariance);
            map.Register<ParticleNode, float>("RadialAccel", (o, v) => o.ParticleSystem.RadialAccel = v, (o) => o.ParticleSystem.RadialAccel);
            map.Register<ParticleNode, float>("RadialAccelVariance", (o, v) => o.ParticleSystem.RadialAccelVariance = v, (o) => o.ParticleSystem.RadialAccelVariance);

            map.Register<ParticleNode, float>("StartSize", (o, v) => o.ParticleSystem.StartSize = v, (o) => o.ParticleSystem.StartSize);
            map.Register<ParticleNode, float>("StartSizeVariance", (o, v) => o.ParticleSystem.StartSizeVariance = v, (o) => o.ParticleSystem.StartSizeVariance);
            map.Register<ParticleNode, float>("EndSize", (o, v) => o.ParticleSystem.EndSize = v, (o) => o.ParticleSystem.EndSize);
            map.Register<ParticleNode, float>("EndSizeVariance", (o, v) => o.ParticleSystem.EndSizeVariance = v, (o) => o.ParticleSystem.EndSizeVariance);
            map.Register<ParticleNode, ColorF>("StartColor", (o, v) => o.ParticleSystem.StartColor = v, (o) => o.ParticleSystem.StartColor);
            map.Register<ParticleNode, ColorF>("StartColorVariance", (o, v) => o.ParticleSystem.StartColorVariance = v, (o) => o.ParticleSystem.StartColorVariance);
            map.Register<ParticleNode, ColorF>("EndColor", (o, v) => o.ParticleSystem.EndColor = v, (o) => o.ParticleSystem.EndColor);
            map.Register<ParticleNode, ColorF>("EndColorVariance", (o, v) => o.ParticleSystem.EndColorVariance = v, (o) => o.ParticleSystem.EndColorVariance);
            map.Register<ParticleNode, float>("StartFrame", (o, v) => o.ParticleSystem.StartFrame = v, (o) => o.ParticleSystem.StartFrame);
            map.Register<ParticleNode, float>("StartFrameVariance", (o, v) => o.ParticleSystem.StartFrameVariance = v, (o) => o.ParticleSystem.StartFrameVariance);
            map.Register<ParticleNode, float>("FrameSpeed", (o, v) => o.ParticleSystem.FrameSpeed = v, (o) => o.ParticleSystem.FrameSpeed);
            map.Register<ParticleNode, float>("FrameSpeedVariance", (o, v) => o.ParticleSystem.FrameSpeedVariance = v, (o) => o.ParticleSystem.FrameSpeedVariance);

            // Acts as a trigger: writing any value, true or false, calls Reset, and reading it
            // always yields true.
            map.Register<ParticleNode, bool>("Reset", (o, b) => o.Reset(), (o) => true, false);
            // Chaining to Node after the particle entries means the map also holds every base Node
            // property.
            return Node.RegisterProperties(map);
        }

        public void Reset()
        {
            // Begin is what restarts emission; OnInitialize calls it as well, so a Reset before
            // initialization is followed by another Begin there.
            if (ParticleSystem != null)
            {
                ParticleSystem.Begin();
            }
        }

        protected override void OnInitialize()
        {
            // Base initialization runs before the sprite sheet is loaded and the system begun.
            base.OnInitialize();

            // A null or empty SpriteName leaves the renderer's sheet as it was.
            if (!string.IsNullOrEmpty(SpriteName))
            {
                ParticleRenderer.SpriteFrameSheet = ContentManager.Load<Pulse.Graphics.SpriteFrameSheet>(SpriteName);
            }

            // Starting the system here means every initialization restarts emission from the
            // beginning.
            ParticleSystem.Begin();
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();
            // The sheet reference is dropped after base deinitialization; OnInitialize loads it
            // again from the content manager.
            ParticleRenderer.SpriteFrameSheet = null;
        }

        public override void Update(GameTime time, TransformModel transformModel, ModelCollection customModels)
        {
            // Slot 1 is where ReferenceModelSceneObject.ProcessCustomModels stores its
            // TransformModel, so the emitter is then simulated relative to that object's world
            // position.
            if (customModels != null)
            {
                TransformModel model = customModels.GetModel<TransformModel>(1);
                if (model != null)
                {
                    _referencePosition = model.worldPosition;
                }
            }

            // The reference is captured before base.Update, while this node's TransformModel is
            // read only after it, so the emitter uses the values base.Update leaves.
            base.Update(time, transformModel, customModels);

            Vector2D origin;
            // The node's origin is carried through its world transform so it can be subtracted
            // from the world position.
            Matrix2D.Multiply(ref TransformModel.worldTransform, ref TransformModel.origin, out origin);

            // Example: world position (100, 50), transformed origin (10, 5) and reference (40, 20)
            // give an emitter position of (50, 25); with a Zero reference it is just position
            // minus origin.
            ParticleSystem.WorldEmitterPosition = new Vector2D(TransformModel.worldPosition.X - origin.X - _referencePosition.X, TransformModel.worldPosition.Y - origin.Y - _referencePosition.Y);
            ParticleSystem.WorldEmitterTransform = TransformModel.worldTransform;
            // Elapsed time is passed in milliseconds as a float, so a 16 ms frame steps by 16.0.
            ParticleSystem.Step((float)time.ElapsedTime.TotalMilliseconds);
        }

        protected override void DrawSelf(GameTime time, Pulse.Graphics.Batching.Batcher batcher)
        {
            // The renderer receives the same reference position that Update subtracted, and the
            // node's world color converted to ColorF for the ColorF quad batcher.
            ParticleRenderer.Render(_referencePosition, new ColorF(TransformModel.worldColor), batcher.UseQuadBatcherColorF());
        }
    }
}
