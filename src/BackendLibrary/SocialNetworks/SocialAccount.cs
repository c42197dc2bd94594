/*
 * Holds one social network account with its id, names and pending likes, and can fill in the names
 * from the network's public profile. DownloadUserInfo builds a profile query from the network type
 * and the account Id, waits for it through AbstractSimpleServerRequester and parses the JSON
 * reply. On success it writes the first and last name into the account. Networks without a query
 * are only logged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks
{
    [Serializable]
    [DataContract]
    public class SocialAccount
    {
        public enum SocialNetworkType
        {
            Twitter,
            Vkontakte,
            Facebook,
            Odnoklassniki
        }

        [DataMember] public readonly SocialNetworkType NetworkType;
        [DataMember] public string Id { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        /// <summary>
        /// Likes build up here until a sync request sends them; SyncTask then removes the sent ones
        /// from this list.
        /// </summary>
        [DataMember] public List<Like> Likes { get; set; }

        public SocialAccount(SocialNetworkType networkType)
        {
            NetworkType = networkType;
            Likes = new List<Like>();
        }

        public void AddLike(Like like)
        {
            Likes.Add(like);
        }

        /// <summary>
        /// Reads the user's first and last name from the public profile in the social network.
        /// </summary>
        public static void DownloadUserInfo(SocialAccount account)
        {
            string url;
            // Only Vkontakte and Facebook have a profile query; Twitter and Odnoklassniki are
            // logged and return with the names unchanged.
            switch (account.NetworkType)
            {
                case SocialNetworkType.Vkontakte:
                    url = "https://api.vk.com/method/users.get?v=5.131&user_ids=" + account.Id;
                    break;
                case SocialNetworkType.Facebook:
                    url = "https://graph.facebook.com/" + account.Id + "?fields=first_name,last_name";
                    break;
                default:
                    LpLogger.LOG_I("No public profile to read in " + account.NetworkType);
                    return;
            }
            // A result that is not a byte array, null included, is treated as a failed download.
            var response = AbstractSimpleServerRequester.SendGetForOtherSite(url, account.NetworkType.ToString()).Result as byte[];
            if (response == null)
            {
                LpLogger.LOG_W("Cant download user info from " + account.NetworkType);
                return;
            }
            JToken user = JObject.Parse(Encoding.UTF8.GetString(response));
            // Vkontakte wraps users in a response array, so the first element is taken; a Facebook
            // reply is the user object itself.
            user = user["response"] != null ? user["response"][0] : user;
            // A reply without first_name, such as an error object, leaves the names unchanged.
            if (user["first_name"] == null)
            {
                LpLogger.LOG_W("No user info from " + account.NetworkType + ": " + user);
                return;
            }
            account.FirstName = (string) user["first_name"];
            account.LastName = (string) user["last_name"];
        }
    }
}
