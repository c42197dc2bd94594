using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;

namespace Frontend.Activities.Main
{
    /// <summary>
    /// Margins around the cards of a list; section headers sit close to their cards.
    /// </summary>
    public class ApplicationCardsItemDecorator : RecyclerView.ItemDecoration
    {
        private readonly int _padding;

        public ApplicationCardsItemDecorator(Context context)
        {
            // 8 dp converted to pixels for this screen's density and truncated to int, e.g. 16 px
            // at density 2.0.
            _padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, context.Resources.DisplayMetrics);
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // Section headers get no bottom margin so they sit on the card below. Items get no top
            // margin, so each gap comes only from the item above.
            outRect.Set(_padding, 0, _padding, view.Id == Resource.Id.sectionHeaderElement ? 0 : _padding);
        }
    }
}
