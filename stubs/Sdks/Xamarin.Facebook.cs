// Stand-in for Xamarin.Facebook (the Facebook Android SDK binding): the share model and the share dialog, which
// records what it was given instead of opening Facebook.
using System.Collections.Generic;
using Android.App;
using Android.Net;

namespace Xamarin.Facebook.Share.Model
{
    public abstract class ShareContent : Java.Lang.Object
    {
        protected ShareContent(Builder builder)
        {
            ContentUrl = builder.Url;
        }

        public Uri ContentUrl { get; }

        public abstract class Builder : Java.Lang.Object
        {
            internal Uri Url;

            public Builder SetContentUrl(Uri contentUrl)
            {
                Url = contentUrl;
                return this;
            }
        }
    }

    public sealed class ShareLinkContent : ShareContent
    {
        private ShareLinkContent(Builder builder)
            : base(builder)
        {
            ContentTitle = builder.Title;
            ContentDescription = builder.Description;
        }

        public string ContentTitle { get; }

        public string ContentDescription { get; }

        public new sealed class Builder : ShareContent.Builder
        {
            internal string Title;
            internal string Description;

            public Builder SetContentTitle(string contentTitle)
            {
                Title = contentTitle;
                return this;
            }

            public Builder SetContentDescription(string contentDescription)
            {
                Description = contentDescription;
                return this;
            }

            public ShareLinkContent Build()
            {
                return new ShareLinkContent(this);
            }
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Share.Model;

    public class ShareDialog : Java.Lang.Object
    {
        private static readonly List<ShareContent> Recorded = new List<ShareContent>();

        public ShareDialog(Activity activity)
        {
        }

        /// <summary>What the app shared, oldest first (no SDK counterpart: the host reads it).</summary>
        public static IReadOnlyList<ShareContent> Shown
        {
            get { lock (Recorded) return Recorded.ToArray(); }
        }

        public void Show(ShareContent content)
        {
            lock (Recorded)
            {
                Recorded.Add(content);
            }
        }
    }
}
