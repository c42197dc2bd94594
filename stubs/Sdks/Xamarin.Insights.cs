// Stand-in for Xamarin Insights (crash reporting and user identification): records what the app gives it.
using System.Collections.Generic;

namespace Xamarin
{
    public static class Insights
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<string, string> IdentifiedTraits = new Dictionary<string, string>();

        /// <summary>The API key given to Initialize (no SDK counterpart: the host reads it).</summary>
        public static string ApiKey { get; private set; }

        /// <summary>The user given to Identify (no SDK counterpart: the host reads it).</summary>
        public static string UserId { get; private set; }

        /// <summary>The traits given to Identify (no SDK counterpart: the host reads them).</summary>
        public static IReadOnlyDictionary<string, string> Traits
        {
            get { lock (Gate) return new Dictionary<string, string>(IdentifiedTraits); }
        }

        public static void Initialize(string apiKey)
        {
            lock (Gate)
            {
                ApiKey = apiKey;
            }
        }

        public static void Identify(string uid, string key, string value)
        {
            lock (Gate)
            {
                UserId = uid;
                IdentifiedTraits[key] = value;
            }
        }
    }
}
