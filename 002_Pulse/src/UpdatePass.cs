namespace Pulse
{
	/// <summary>
	/// This pass use for updating any component by calling 'Update' method.
	/// It conveniently process game logic stuffs.
	/// </summary>
	public class UpdatePass : AbstractPass<IUpdateable>
	{
		/// <summary>
		/// Calls Update on each item in the order the items were added.
		/// </summary>
		public UpdatePass(int capacity)
			: base(capacity)
		{
		}

		protected override void DoPass(GameTime time)
		{
			for (var i = 0; i < ItemsInternal.Count; i++)
				ItemsInternal[i].Update(time);
		}
	}
}
