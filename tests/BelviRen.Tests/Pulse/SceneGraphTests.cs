/*
 * Checks how BaseNode handles parents, lookup by id and the composition of transforms. It also
 * checks how NodeManager delivers events to stacked scenes. CountingNode takes the place of a
 * scene and only counts the events it is given.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class SceneGraphTests
	{
		[Fact]
		public void ChildrenAreFoundByIdAndTakeTheParentsTransform()
		{
			var root = new BaseNode(null);
			var group = new BaseNode(null) { Id = "group" };
			var leaf = new BaseNode(null) { Id = "leaf" };
			root.AddChild(group);
			group.AddChild(leaf);
			group.TransformModel.Position = new Vector2D(10, 20);
			group.TransformModel.Scale = new Vector2D(2, 2);
			leaf.TransformModel.Position = new Vector2D(5, 0);

			// A single update from the root works out world positions all the way down the tree.
			root.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));

			Assert.Same(leaf, root.FindById<BaseNode>("leaf"));
			Assert.Same(group, leaf.Parent);
			// The leaf's local (5, 0) scaled by 2 and moved by (10, 20) gives (20, 20).
			Assert.Equal(20f, leaf.TransformModel.WorldPosition.X, 3);
			Assert.Equal(20f, leaf.TransformModel.WorldPosition.Y, 3);
		}

		[Fact]
		public void AddingToAnotherParentMovesTheNode()
		{
			var first = new BaseNode(null);
			var second = new BaseNode(null);
			var node = new BaseNode(null) { Id = "n" };
			first.AddChild(node);
			// The node now belongs to second only.
			second.AddChild(node);

			Assert.Null(first.FindById("n"));
			Assert.Same(second, node.Parent);
		}

		[Fact]
		public void ManagerDeliversEventsFromTheTopAndStopsAtAModalScene()
		{
			var manager = new NodeManager(null, null);
			var bottom = new CountingNode();
			var modal = new CountingNode();
			manager.Add(bottom);
			manager.Add(modal, new NodeOption { Mode = Mode.Modal, Transparent = true });

			manager.SendEvent(new ParamEvent<string>("x"));

			// The top scene gets the event first, and because it is modal the bottom scene gets
			// nothing, even with Transparent set.
			Assert.Equal(1, modal.Count);
			Assert.Equal(0, bottom.Count);
			// Top returns the scene added last.
			Assert.Same(modal, manager.Top());
		}

		class CountingNode : Node
		{
			public int Count;

			public CountingNode() : base(null, null)
			{
			}

			public override void DispatchEvent(Event e)
			{
				// Counts calls and ignores the event itself.
				Count++;
			}
		}
	}
}
