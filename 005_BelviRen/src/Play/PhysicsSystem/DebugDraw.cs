/*
 * Draws Box2D's debug shapes through the game's quad batcher. Polygons, solid circles and segments
 * are each turned into a 0.01-wide polyline in physics units. The polyline is scaled by 100 into
 * scene units and drawn in white as quads, four vertices per quad. Create has to run first so that
 * the batcher and scale matrix are set.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.Primitives;
using Pulse.Renderers;

namespace BelviRen.Play.PhysicsSystem
{
    internal class DebugDraw : Box2D.XNA.DebugDraw
    {
        private Matrix2D _scale;
        private IQuadBatcher _batcher;
        private Texture2D _texture;

        public void Create(IQuadBatcher batcher)
        {
            // Physics units are multiplied by 100 to convert them into scene units, matching
            // Physics.Scale.
            _scale = Matrix2D.CreateScale(new Vector2D(100f, 100f));
            _batcher = batcher;
            // Fetches a 1×1 premultiplied colour texture from the texture manager.
            _texture = batcher.GetRenderSupport().TextureManager.GetResource(new TextureDescription {Color = new Pulse.Color(255, 255, 0, 33), Size = new Size(1, 1), Premultiplied = true});
        }

        public override void DrawPolygon(ref FixedArray8<Microsoft.Xna.Framework.Vector2> vertices, int count, Microsoft.Xna.Framework.Color color)
        {
            // count + 1 points: the first vertex is repeated at the end to close the outline. The
            // colour argument is not used, so everything is drawn in white.
            var points = new PolylineDataItem[count + 1];
            for (int i = 0; i < count; ++i)
                points[i] = new PolylineDataItem(new Vector2D(vertices[i].X, vertices[i].Y));
            points[count] = new PolylineDataItem(new Vector2D(vertices[0].X, vertices[0].Y));
            Polyline polyline = new Polyline(0.01f, true, points);
            // Vertices.Length >> 2 is the quad count, with four vertices per quad.
            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        /// <summary>
        /// Drawn the same way as DrawPolygon, as an outline only, not filled.
        /// </summary>
        public override void DrawSolidPolygon(ref FixedArray8<Microsoft.Xna.Framework.Vector2> vertices, int count, Microsoft.Xna.Framework.Color color)
        {
            var points = new PolylineDataItem[count + 1];
            for (int i = 0; i < count; ++i)
                points[i] = new PolylineDataItem(new Vector2D(vertices[i].X, vertices[i].Y));
            points[count] = new PolylineDataItem(new Vector2D(vertices[0].X, vertices[0].Y));
            Polyline polyline = new Polyline(0.01f, true, points);
            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        /// <summary>
        /// Hollow circles draw nothing.
        /// </summary>
        public override void DrawCircle(Microsoft.Xna.Framework.Vector2 center, float radius, Microsoft.Xna.Framework.Color color)
        {
        }

        public override void DrawSolidCircle(Microsoft.Xna.Framework.Vector2 center, float radius, Microsoft.Xna.Framework.Vector2 axis, Microsoft.Xna.Framework.Color color)
        {
            // Approximates the circle with 10 segments. Angle 0 falls at (center.X, center.Y +
            // radius), because x uses sin and y uses cos.
            const int segments = 10;
            var points = new PolylineDataItem[segments + 1];
            float angle = 0f;
            for (int i = 0; i < segments; ++i)
            {
                points[i] = new PolylineDataItem(new Vector2D((float) Math.Sin(angle)*radius + center.X, (float) Math.Cos(angle)*radius + center.Y));
                angle += (float) (Math.PI*2)/segments;
            }
            // The last point is at 2π, which lands back on the first point and closes the ring.
            points[segments] = new PolylineDataItem(new Vector2D((float)Math.Sin(angle) * radius + center.X, (float)Math.Cos(angle) * radius + center.Y));
            Polyline polyline = new Polyline(points, 0.01f, true);
            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        public override void DrawSegment(Microsoft.Xna.Framework.Vector2 p1, Microsoft.Xna.Framework.Vector2 p2, Microsoft.Xna.Framework.Color color)
        {
            // A segment is an open polyline with two points.
            var points = new[] {new PolylineDataItem(new Vector2D(p1.X, p1.Y)), new PolylineDataItem(new Vector2D(p2.X, p2.Y))};
            Polyline polyline = new Polyline(points, 0.01f, false);
            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        /// <summary>
        /// Body transforms draw nothing.
        /// </summary>
        public override void DrawTransform(ref Transform xf)
        {
        }
    }
}
