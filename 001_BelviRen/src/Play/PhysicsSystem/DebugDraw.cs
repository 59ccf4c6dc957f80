/*
 * Box2D debug renderer that draws fixture outlines as thin polylines through a quad batcher.
 * Create must run first to set the batcher and a matrix that scales physics coordinates by
 * Physics.Scale. Each draw call turns the Box2D points into a polyline and adds its quads in
 * white, whatever color Box2D passes in.
 */
using System;
using Pulse;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.Primitives;
using Pulse.Renderers;
using Mg = Microsoft.Xna.Framework;

namespace BelviRen.Play.PhysicsSystem
{
    class DebugDraw : Box2D.XNA.DebugDraw
    {
        Matrix2D _scale;

        IQuadBatcher _batcher;

        Texture2D _texture;

        public void Create(IQuadBatcher batcher)
        {
            // Vertices arrive in physics units, and this matrix lifts them to scene units when the
            // quads are added.
            _scale = Matrix2D.CreateScale(new Vector2D(Physics.Scale, Physics.Scale));
            _batcher = batcher;

            // Requests a 1×1 premultiplied, translucent yellow texture from the render support's
            // texture manager.
            _texture = batcher.GetRenderSupport().TextureManager.GetResource(new TextureDescription
                {
                    Color = new Color(255, 255, 0, 33),
                    Size = new Size(1, 1),
                    Premultiplied = true
                });
        }

        public override void DrawPolygon(ref Box2D.XNA.FixedArray8<Mg.Vector2> vertices, int count, Mg.Color color)
        {
            // One extra slot repeats the first vertex so the outline closes: a box's 4 vertices
            // become 5 points.
            var polylines = new PolylineDataItem[count + 1];
            for (int i = 0; i < count; i++)
            {
                polylines[i] = new PolylineDataItem(new Vector2D(vertices[i].X, vertices[i].Y));
            }
            polylines[count] = new PolylineDataItem(new Vector2D(vertices[0].X, vertices[0].Y));
            var polyline = new Polyline(0.01f, true, polylines);

            // The polyline's vertices come four per quad, so shifting by 2 gives the quad count;
            // 20 vertices make 5 quads.
            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        public override void DrawSolidPolygon(ref Box2D.XNA.FixedArray8<Mg.Vector2> vertices, int count, Mg.Color color)
        {
            // Drawn the same way as DrawPolygon, as an outline only with no fill.
            var polylines = new PolylineDataItem[count + 1];
            for (int i = 0; i < count; i++)
            {
                polylines[i] = new PolylineDataItem(new Vector2D(vertices[i].X, vertices[i].Y));
            }
            polylines[count] = new PolylineDataItem(new Vector2D(vertices[0].X, vertices[0].Y));
            var polyline = new Polyline(0.01f, true, polylines);

            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        public override void DrawCircle(Mg.Vector2 center, float radius, Mg.Color color)
        {
        }

        public override void DrawSolidCircle(Mg.Vector2 center, float radius, Mg.Vector2 axis, Mg.Color color)
        {
            // Ten points at equal angle steps start from (center.X, center.Y + radius), since sine
            // feeds X and cosine feeds Y. An eleventh point is added at the angle reached after
            // the loop.
            var polylines = new PolylineDataItem[11];
            float angle = 0f;
            int i;
            for (i = 0; i < 10; i++)
            {
                polylines[i] = new PolylineDataItem(new Vector2D((float)Math.Sin(angle) * radius + center.X, (float)Math.Cos(angle) * radius + center.Y));
                angle += 0.62831855f;
            }

            polylines[i] = new PolylineDataItem(new Vector2D((float)Math.Sin(angle) * radius + center.X, (float)Math.Cos(angle) * radius + center.Y));
            var polyline = new Polyline(polylines, 0.01f, true);

            _batcher.PrepareBatch(null, polyline.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polyline.Vertices, polyline.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        public override void DrawSegment(Mg.Vector2 p1, Mg.Vector2 p2, Mg.Color color)
        {
            // An open two-point polyline, so the closing flag is false.
            var polyline = new PolylineDataItem[2] { new PolylineDataItem(new Vector2D(p1.X, p1.Y)), new PolylineDataItem(new Vector2D(p2.X, p2.Y)) };
            var polylines = new Polyline(polyline, 0.01f, false);
            _batcher.PrepareBatch(null, polylines.Vertices.Length >> 2);
            QuadHelper.AddQuads(Vector2D.Zero, polylines.Vertices, polylines.Vertices.Length >> 2, Vector2D.Zero, _scale, Pulse.Color.White, _batcher);
        }

        public override void DrawTransform(ref Box2D.XNA.Transform xf)
        {
        }
    }
}
