// Stand-in for the VK SDK: the sign-in, which signs the phone's user in at once, and the wall post, which the wall keeps
// (there is no VK here).
using System;
using System.Collections.Generic;
using Android.App;

namespace VKontakte
{
    public static class VKSdk
    {
        private static readonly List<string> Posts = new List<string>();
        private static string userId;

        /// <summary>Signs the phone's user in: an id of its own, the same for the process.</summary>
        public static void Login(Activity activity, Action<string> onLoggedIn)
        {
            userId ??= new Random().NextInt64(100000000, 999999999).ToString();
            activity.RunOnUiThread(() => onLoggedIn(userId));
        }

        /// <summary>Posts the message on the signed-in user's wall.</summary>
        public static void WallPost(string message)
        {
            lock (Posts)
            {
                Posts.Add(message);
            }
        }
    }
}
