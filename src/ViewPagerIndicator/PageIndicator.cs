/*
 * Contract for a widget bound to a ViewPager through SetViewPager; it is a page-change listener
 * itself and can also be given another listener.
 */
using Android.Runtime;

namespace ViewPagerIndicator
{
    public interface PageIndicator : Android.Support.V4.View.ViewPager.IOnPageChangeListener
    {
        void SetViewPager(Android.Support.V4.View.ViewPager view);
        void SetViewPager(Android.Support.V4.View.ViewPager view, int initialPosition);
        void SetCurrentItem(int item);
        void SetOnPageChangeListener(Android.Support.V4.View.ViewPager.IOnPageChangeListener listener);
        void NotifyDataSetChanged();
    }
}
