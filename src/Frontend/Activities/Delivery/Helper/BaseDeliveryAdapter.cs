/*
 * Base for ListView adapters on delivery screens. A subclass supplies GetLatestDataFromBackend,
 * which has to fill Elements, and ProceedWithElement, which binds one element to a row. GetView
 * inflates a single layout, caches the views for a fixed list of ids in a holder stored on the
 * row's tag, and passes that holder to the subclass. NotifyDataSetChanged reloads data before the
 * list redraws, and subclasses get a bitmap cache sized from the heap limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using BackendLibrary.UserInterface;
using Frontend.Helpers;
using Java.Lang;

namespace Frontend.Activities.Delivery.Helper
{
    abstract class BaseDeliveryAdapter<T> : BaseAdapter
    {
        private Context _context;

        private IList<T> _elements;
        protected FastBitmapCache FastImageCache;
        private int _elementsPackId;

        public abstract void GetLatestDataFromBackend(int id);

        public abstract void ProceedWithElement(T element, NewDeliveryViewHolder viewHolder, int position);

        private List<int> _viewIds;
        protected int _layoutId;

        public BaseDeliveryAdapter(Context context, List<int> viewsIds, int layoutId, int elementsPackId = -1)
        {
            _elementsPackId = elementsPackId;
            _context = context;
            _viewIds = viewsIds;
            _layoutId = layoutId;

            // The subclass override runs before the subclass constructor body, so it can use only
            // the fields assigned above; FastImageCache is still null at this point.
            GetLatestDataFromBackend (_elementsPackId);
            // MaxMemory is in bytes, so dividing by 1024 gives KB, and the cache gets a sixth of
            // that, e.g. 256 MB gives 262144 KB and a 43690 KB cache.
            var maxMemory = (int)(Runtime.GetRuntime().MaxMemory() / 1024);
            FastImageCache = new FastBitmapCache (maxMemory / 6);
        }

        public class NewDeliveryViewHolder : Java.Lang.Object
        {
            private Dictionary<int, View> views;

            public NewDeliveryViewHolder(Dictionary<int, View> views)
            {
                this.views = views;
            }

            public Dictionary<int, View> Views
            {
                get { return views; }
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            NewDeliveryViewHolder viewHolder;
            if (convertView == null)
            {
                var inflater = (LayoutInflater)LpFrontend.Context.GetSystemService (Context.LayoutInflaterService);
                convertView = inflater.Inflate(_layoutId, parent, false);

                // Maps each listed id to its view in the new row, or to null if the layout lacks
                // that id. ToDictionary throws on duplicate ids.
                viewHolder = new NewDeliveryViewHolder(_viewIds.ToDictionary(viewId => viewId, viewId => convertView.FindViewById(viewId)));

                convertView.SetTag(Resource.Id.CahcedObjectsContainerTagId, viewHolder);
            }
            else
            {
                // Recycled rows reuse the holder saved when they were inflated, so no FindViewById
                // calls are needed.
                viewHolder = (NewDeliveryViewHolder)convertView.GetTag(Resource.Id.CahcedObjectsContainerTagId);
            }

            var element = _elements [position];
            ProceedWithElement (element, viewHolder, position);

            return convertView;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public Context Context
        {
            get{ return _context; }
        }

        public IList<T> Elements
        {
            get { return _elements; }
            set{ _elements = value; }
        }

        public override int Count
        {
            get
            {
                // This dereferences _elements, so GetLatestDataFromBackend must have assigned
                // Elements before the list asks for Count.
                return _elements.Count;
            }
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        public override void NotifyDataSetChanged ()
        {
            // The data reloads first so that the base notification redraws rows from fresh
            // elements.
            GetLatestDataFromBackend (_elementsPackId);
            base.NotifyDataSetChanged ();
        }
    }
}
