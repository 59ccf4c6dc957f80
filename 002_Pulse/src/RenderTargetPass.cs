namespace Pulse
{
	/// <summary>
	/// Arbitrary render target for objects which have render facilities.
	/// </summary>
	public class RenderTargetPass : AbstractPass<IRenderable>
	{
		/// <summary>
		/// Renders each item in the order the items were added.
		/// </summary>
		public RenderTargetPass(int capacity)
			: base(capacity)
		{
		}

		protected override void DoPass(GameTime time)
		{
			for (var i = 0; i < ItemsInternal.Count; i++)
				ItemsInternal[i].Render(time);
		}
	}
}
