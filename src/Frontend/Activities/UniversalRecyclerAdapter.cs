/*
 * Base RecyclerView adapter: a subclass builds the item list and binds each row, and the base
 * turns an item's type into a layout. The type is a Resource.Id constant, and reflection finds the
 * Resource.Layout field with the same name. Update rebuilds the whole list before it notifies, so
 * rows are always bound from the current list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Support.V7.Widget;
using Android.Views;

namespace Frontend.Activities
{
    /// <summary>
    /// A list of items, each shown by the view whose id is its item type; that view's layout is named after the id.
    /// </summary>
    public abstract class UniversalRecyclerAdapter<T> : RecyclerView.Adapter, View.IOnClickListener
    {
        protected readonly object _elementsPackId;
        protected IList<AdapterItem> _items;

        protected UniversalRecyclerAdapter(object elementsPackId)
        {
            _elementsPackId = elementsPackId;
            // The abstract GetAdapterItemList is called from the base constructor, before the
            // subclass constructor body runs. Fields set there are not yet set, so _elementsPackId
            // is assigned first for the override to use.
            _items = GetAdapterItemList();
        }

        public override int ItemCount
        {
            get { return _items.Count; }
        }

        public override int GetItemViewType(int position)
        {
            return _items[position].ItemType;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Example: a viewType equal to an id named card_item gives the name card_item, then
            // Resource.Layout.card_item is looked up with case ignored. First throws when no
            // Resource.Id constant equals viewType.
            var name = typeof(Resource.Id).GetFields().First(field => (int)field.GetRawConstantValue() == viewType).Name;
            var layout = typeof(Resource.Layout).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            // attachToRoot is false because RecyclerView adds the row itself; parent only supplies
            // the layout params.
            return new AdapterViewHolder(LayoutInflater.From(parent.Context).Inflate((int)layout.GetRawConstantValue(), parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ProceedWithItem((AdapterViewHolder)holder, _items[position].ItemType, _items[position].DataItem);
        }

        /// <summary>
        /// Reloads the items and shows the one at position again, or all of them for -1.
        /// </summary>
        public void Update(int position = -1)
        {
            _items = GetAdapterItemList();
            // The default -1 rebinds every row. Any other position rebinds only that row from the
            // new list, so the list's length and order must not have changed.
            if (position < 0)
            {
                NotifyDataSetChanged();
            }
            else
            {
                NotifyItemChanged(position);
            }
        }

        protected abstract IList<AdapterItem> GetAdapterItemList();

        protected abstract void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, T dataItem);

        public abstract void OnClick(View v);

        public class AdapterItem
        {
            public readonly T DataItem;
            public readonly int ItemType;

            public AdapterItem(T dataItem, int itemType)
            {
                DataItem = dataItem;
                ItemType = itemType;
            }
        }

        public class AdapterViewHolder : RecyclerView.ViewHolder
        {
            public AdapterViewHolder(View itemView) : base(itemView)
            {
            }

            public TView FindViewById<TView>(int id) where TView : View
            {
                return ItemView.FindViewById<TView>(id);
            }
        }
    }
}
