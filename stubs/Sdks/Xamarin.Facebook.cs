// Stand-in for Xamarin.Facebook (the Facebook Android SDK binding): the share model and the share dialog, which
// records what it was given instead of opening Facebook, the like button, whose tap is the like, and the sign-in, which
// signs the phone's user in at once (there is no Facebook here).
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Widget;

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

    /// <summary>
    /// The like button of a Facebook object: a tap likes it (there is no Facebook here) and raises Liked, once.
    /// </summary>
    public class LikeView : Button
    {
        public enum ObjectType
        {
            Page
        }

        public LikeView(Context context) : base(context)
        {
            Text = "Like";
            Click += (sender, args) =>
            {
                if (Text != "Liked")
                {
                    Text = "Liked";
                    Liked?.Invoke(this, System.EventArgs.Empty);
                }
            };
        }

        /// <summary>Raised when the user likes the object (no SDK counterpart: the app's stand-in for the like's detection).</summary>
        public event System.EventHandler Liked;

        /// <summary>The object to like: nothing is sent anywhere here.</summary>
        public void SetObjectIdAndType(string objectId, ObjectType objectType)
        {
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginManager : Java.Lang.Object
    {
        private string userId;

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>Signs the phone's user in: an id of its own, the same for the process (no SDK counterpart of this form).</summary>
        public void LogIn(Activity activity, System.Action<string> onLoggedIn)
        {
            userId ??= new System.Random().NextInt64(100000000, 999999999).ToString();
            activity.RunOnUiThread(() => onLoggedIn(userId));
        }
    }
}
