/*
 * An immutable, serializable pair of a network code and the post's text; both fields are set only
 * by the constructor and never change afterwards.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.SocialNetworks
{
    [Serializable]
    [DataContract]
    public class SocialPost
    {
        /// <summary>
        /// fb, vk, tw or odk
        /// </summary>
        [DataMember] public readonly string Network;

        [DataMember] public readonly string Text;

        public SocialPost(string network, string text)
        {
            Network = network;
            Text = text;
        }
    }
}
