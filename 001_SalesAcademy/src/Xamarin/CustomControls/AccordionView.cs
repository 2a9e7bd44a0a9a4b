/*
 * Hooks each directly added accordion item's Clicked event to a handler and unhooks it when the
 * item is removed. When an item reports that it opened and only one may stay open, the handler
 * closes every other item.
 */
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    /// <summary>
    /// A stack of accordion items; when KeepOnlyOneItemOpen is set, opening an item closes the others.
    /// </summary>
    public class AccordionView : StackLayout
    {
        public bool KeepOnlyOneItemOpen { get; set; }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is AccordionItemView item)
                item.Clicked += OnItemClicked;
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            if (child is AccordionItemView item)
                item.Clicked -= OnItemClicked;
        }

        private void OnItemClicked(object sender, AccordionItemClickEventArgs e)
        {
            // Closing clicks change nothing, and neither do layouts that allow several open items,
            // so only an opening click closes the sibling items.
            if (!KeepOnlyOneItemOpen || !e.IsOpen)
                return;

            // The sender is compared by reference, so the item that was just opened is the only
            // one left open.
            foreach (var other in Children.OfType<AccordionItemView>().Where(i => i != sender))
                other.IsOpen = false;
        }
    }
}
