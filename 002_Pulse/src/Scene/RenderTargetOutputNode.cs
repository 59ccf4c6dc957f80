/*
 * A render-target node that, on initialization, passes its render target to an attached texture
 * output, if any.
 */
using Pulse.Scene.Output;
using Pulse.Graphics;
using Pulse.Content;

namespace Pulse.Scene {
	
	public class RenderTargetOutputNode : RenderTargetNode, IOutputHolder<Texture2D> {
		
		public RenderTargetOutputNode (Game game, IContentManager manager) : base(game, manager) {
		}
		
		
		override protected void OnInitialize () {
			base.OnInitialize ();		
			// Output is only read here, so an output assigned after initialization never receives
			// the render target.
			if(Output!=null) {
					Output.SetData(RenderTarget);				
			}
		}
		
		public IOutput<Texture2D> Output {get;set;}
	}
}
