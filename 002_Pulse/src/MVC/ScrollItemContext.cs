namespace Pulse.MVC
{
    /// <summary>
    /// A scroll item together with the model index it shows.
    /// </summary>
    public class ScrollItemContext
    {
        public readonly Index Index;
        public readonly IScrollItem ScrollItem;

        public ScrollItemContext(Index index, IScrollItem scrollItem)
        {
            Index = index;
            ScrollItem = scrollItem;
        }

        /// <summary>
        /// Gives every view of the item the draw order.
        /// </summary>
        public void SetOrder(int order)
        {
            if (ScrollItem == null)
                return;
            var views = ScrollItem.Views;
            for (int i = 0; i < views.Count; i++)
                views[i].DrawOrder = order;
        }
    }
}
