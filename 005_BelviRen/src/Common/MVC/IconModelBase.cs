/*
 * Model base with a settable icon texture, filled once downloaded.
 */
using Pulse.Graphics;

namespace BelviRen.Common.MVC {
	public abstract class IconModelBase : ModelBase {
		protected IconModelBase(string id) : base(id) {
		}

		public Texture2D Icon { get; set; }
	}
}
