/*
 * Wraps one social network, chosen at construction, for sharing through that network's own Android
 * app. It maps the network to the app's package name and checks whether an installed activity in
 * that package accepts plain-text shares. It also builds a button callback that opens the app's
 * store page, and posts messages through the app while recording each post with the backend.
 * Backend account data is filled from Android accounts of the Twitter and VKontakte apps. Networks
 * outside the four mapped ones have no package, so detection returns false and non-Facebook
 * posting does nothing.
 */
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using BackendLibrary;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Java.Interop;
using Java.Lang;
using System;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using System.Linq;
using Exception = System.Exception;
using Uri = Android.Net.Uri;

namespace Frontend.Helpers
{
    public class SocialHelper
    {
        public SocialAccount.SocialNetworkType SocialType;
        const string VkontakteAppLink = "com.vkontakte.android";
        const string FacebookAppLink = "com.facebook.katana";
        const string TwitterAppLink = "com.twitter.android";
        const string OdnoklassnikiAppLink = "ru.ok.android";

        public SocialHelper(SocialAccount.SocialNetworkType type)
        {
            SocialType = type;
        }

        /// <summary>
        /// Returns null for any network without a mapped app; callers treat null or empty as no
        /// native app.
        /// </summary>
        private string GetPackageName()
        {
            switch (SocialType)
            {
                case SocialAccount.SocialNetworkType.Vkontakte:
                    return VkontakteAppLink;
                case SocialAccount.SocialNetworkType.Facebook:
                    return FacebookAppLink;
                case SocialAccount.SocialNetworkType.Twitter:
                    return TwitterAppLink;
                case SocialAccount.SocialNetworkType.Odnoklassniki:
                    return OdnoklassnikiAppLink;
                default:
                    return null;
            }
        }

        public bool IsNativeApplicationExist()
        {
            LpLogger.LOG_I("Trying to detect native social app: " + GetPackageName());
            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            // Only activities that accept a plain-text ACTION_SEND are considered, so an installed
            // app that cannot take shares counts as absent.
            var infos = LpFrontend.Context.PackageManager.QueryIntentActivities(shareIntent, PackageInfoFlags.MatchDefaultOnly);
            if (infos == null || infos.Count == 0)
            {
                return false;
            }
            var packageName = GetPackageName();
            if (string.IsNullOrEmpty(packageName))
            {
                return false;
            }
            // Matching is by substring of the lowercased package name, so any package whose name
            // contains the mapped name also counts.
            if (infos.Any(info => info.ActivityInfo.PackageName.ToLower().Contains(packageName)))
            {
                LpLogger.LOG_I("Detecting native social app: " + GetPackageName());
                return true;
            }
            LpLogger.LOG_I("No native social app found: " + GetPackageName());
            return false;
        }

        public Message.PositiveButtonClick CallbackToOkButton()
        {
            Intent marketIntent = null;
            switch (SocialType)
            {
                case SocialAccount.SocialNetworkType.Vkontakte:
                    marketIntent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + VkontakteAppLink));
                    break;
                case SocialAccount.SocialNetworkType.Facebook:
                    marketIntent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + FacebookAppLink));
                    break;
                case SocialAccount.SocialNetworkType.Twitter:
                    marketIntent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + TwitterAppLink));
                    break;
                case SocialAccount.SocialNetworkType.Odnoklassniki:
                    marketIntent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + OdnoklassnikiAppLink));
                    break;
            }

            Action openStorePage = () => LpFrontend.Context.StartActivity(marketIntent);
            return new Message.PositiveButtonClick(openStorePage);
        }

        public void PostMessageWithNativeApp(SocialMessage message)
        {
            LpLogger.LOG_I("Will perform post to social network with native social app: " + GetPackageName());
            // Facebook posts go through the SDK ShareDialog with an empty title, the message as
            // description and the link as URL. They are recorded with the fb code right after the
            // dialog is shown, without waiting for the user to finish.
            if (SocialType == SocialAccount.SocialNetworkType.Facebook)
            {
                var shareDialog = new ShareDialog(LpFrontend.Context as Activity);
                // SetContentUrl is reached through the ShareContent.Builder base type and returns
                // that type, so the chain casts up for it and uses JavaCast to get back to
                // ShareLinkContent.Builder before Build.
                var linkContent = ((ShareContent.Builder)new ShareLinkContent.Builder()
                                                         .SetContentTitle("")
                                                         .SetContentDescription(message.Message))
                                                         .SetContentUrl(Uri.Parse(message.Link))
                                                         .JavaCast<ShareLinkContent.Builder>()
                                                         .Build();
                shareDialog.Show(linkContent);
                LpBackend.Instance.AddSocialPost(new SocialPost("fb", message.Message));
                return;
            }

            var shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            string packageName = GetPackageName();
            if (!string.IsNullOrEmpty(packageName))
            {
                // The share is limited to activities in the network's package; the shared text is
                // the message, a space and the link, so message "Hi" with link L gives "Hi L".
                shareIntent.SetPackage(packageName);
                shareIntent.PutExtra(Intent.ExtraText, message.Message + " " + message.Link);
                LpFrontend.Context.StartActivity(shareIntent);
                // The post is recorded with a short network code as soon as the share activity is
                // started, not when the user completes it.
                switch (SocialType)
                {
                    case SocialAccount.SocialNetworkType.Vkontakte:
                        LpBackend.Instance.AddSocialPost(new SocialPost("vk", message.Message));
                        return;
                    case SocialAccount.SocialNetworkType.Facebook:
                        LpBackend.Instance.AddSocialPost(new SocialPost("fb", message.Message));
                        return;
                    case SocialAccount.SocialNetworkType.Twitter:
                        LpBackend.Instance.AddSocialPost(new SocialPost("tw", message.Message));
                        return;
                    case SocialAccount.SocialNetworkType.Odnoklassniki:
                        LpBackend.Instance.AddSocialPost(new SocialPost("odk", message.Message));
                        return;
                    default:
                        return;
                }
            }
        }

        public void GetTwitterDataFromAccount()
        {
            // The first account of the Twitter app's account type supplies its name as the Twitter
            // ID; with no such account nothing changes.
            Account[] accounts = AccountManager.Get(LpFrontend.Context).GetAccountsByType("com.twitter.android.auth.login");
            if (accounts != null && accounts.Length > 0)
            {
                LpBackend.Instance.ApplyTwitterId(accounts[0].Name);
            }
        }

        public void GetVkontakteDataFromAccount()
        {
            // Creates the VKontakte account record when it is missing, then stops early if the
            // record already has an ID.
            if (LpBackend.Instance.VkontakteAccount == null)
            {
                BackendLibrary.Backend.ModelFolder.SocialMethods.AddAccount(new SocialAccount(SocialAccount.SocialNetworkType.Vkontakte));
            }

            if (LpBackend.Instance.VkontakteAccount != null && !string.IsNullOrEmpty(LpBackend.Instance.VkontakteAccount.Id))
            {
                return;
            }
            Account[] accounts = AccountManager.Get(LpFrontend.Context).GetAccountsByType(VkontakteAppLink);
            if (accounts != null && accounts.Length > 0)
            {
                // The first VKontakte app account's name is split on single spaces and applied
                // only when it has exactly two parts, e.g. "First Last"; one word, three words or
                // a double space leave the names unchanged.
                string[] names = accounts[0].Name.Split(' ');
                if (names.Length == 2)
                {
                    LpBackend.Instance.VkontakteAccount.FirstName = names[0];
                    LpBackend.Instance.VkontakteAccount.LastName = names[1];
                }
            }
        }

        #region Nested type: Type

        public enum Type
        {
            VkontaktePost, //0 
            FacebookPost, //1 
            TwitterPost, //2 
            VkontakteLike, //3 
            FacebookLike, //4
            OdnoklassnikiPost //5
        }

        #endregion
    }
}
