/*
 * Presents an in-app offer in one of two forms and reports the user's choice through a shared
 * TaskCompletionSource. A TextureRendererNode is placed inside a factory-made wrapper whose
 * imagePlaceholder child becomes a touch target. Any other node is used directly, and its optional
 * "action" button is wired. A touch or a button click resolves with the success action; the close
 * button or the back key resolves with None. Handlers are attached in InitializeControls and
 * detached in DeinitializeControls by the same type test.
 */
using System.Threading.Tasks;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Common.InApp
{
    internal class InAppScreen : Screen
    {
        private readonly Node _inAppNode;
        private readonly TaskCompletionSource<InAppAction> _completionSource;
        private readonly InAppAction _successAction;

        public InAppScreen(Node inAppNode, TaskCompletionSource<InAppAction> completionSource, InAppAction successAction)
        {
            _inAppNode = inAppNode;
            _completionSource = completionSource;
            _successAction = successAction;
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override void InitializeControls(Node node)
        {
            var textureNode = _inAppNode as TextureRendererNode;
            if (textureNode != null)
            {
                InitializeImageBasedInAppNode(textureNode, node);
            }
            else
            {
                InitializeSceneBasedInAppNode(node);
            }

            node.Initialize();
            
            base.InitializeControls(node);
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
			// An image offer needs a wrapper built by the factory, while a scene offer is used as
			// the screen node as it is.
			return _inAppNode is TextureRendererNode ? _menuNodesFactory.CreateInAppNode() : _inAppNode;
        }

		private void InitializeImageBasedInAppNode(TextureRendererNode node, Node wrapper)
		{
			var bgNode = wrapper.FindById("imagePlaceholder");
			// Sizes the texture to the placeholder and makes the whole placeholder rectangle
			// touchable, so a tap anywhere on the image counts.
			node.TextureRenderer.Size = bgNode.BoundingRect.Size;
			bgNode.TouchableArea = bgNode.BoundingRect;
			bgNode.IsTouchable = true;
			bgNode.TouchEvent += OnTextureTouch;

			bgNode.AddChild(node);
		}

        protected override void DeinitializeControls(Node node)
        {
            var textureNode = _inAppNode as TextureRendererNode;
            if (textureNode != null)
            {
                DeinitializeImageBasedInAppNode(node);
            }
            else
            {
                DeinitializeSceneBasedInAppNode(node);
            }
            base.DeinitializeControls(node);
        }

        private void DeinitializeImageBasedInAppNode(Node wrapper)
        {
            var bgNode = wrapper.FindById("imagePlaceholder");
            bgNode.TouchEvent -= OnTextureTouch;
        }

		private void DeinitializeSceneBasedInAppNode(Node node)
		{
            var actionNode = node.FindById<ButtonNode>("action");
            if (actionNode != null)
            {
                actionNode.Clicked -= OnActionButtonClick;
            }
		}

		private void OnTextureTouch(Node node, Pulse.Events.AbstractTouchEvent touchEvent)
        {
            // A touch already accepted by another handler is ignored.
            if (touchEvent.IsAccepted)
            {
                return;
            }

            FireClose();
            // TrySetResult lets the first outcome win; a later touch, click, close or back press
            // leaves the task unchanged.
            _completionSource.TrySetResult(_successAction);
        }

        private void InitializeSceneBasedInAppNode(Node node)
        {
            var actionNode = node.FindById<ButtonNode>("action");
            // A scene without an "action" button can only be dismissed, which resolves with None.
            if (actionNode != null)
            {
                actionNode.Clicked += OnActionButtonClick;
            }
        }

        private void OnActionButtonClick()
        {
            FireClose();
            _completionSource.TrySetResult(_successAction);
        }

        protected override void OnCloseClicked()
        {
            base.OnCloseClicked();
            _completionSource.TrySetResult(InAppAction.None);
        }

        public override bool HandleBackKey()
        {
            FireClose();
            _completionSource.TrySetResult(InAppAction.None);
            return true;
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            // Disposes the screen node in both modes, whether it is the factory wrapper or the
            // supplied scene node.
            node.Dispose();
        }
    }
}
