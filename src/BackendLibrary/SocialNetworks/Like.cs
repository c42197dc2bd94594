/*
 * Serializable, immutable record of one like for a card in a social group; SyncTask removes it
 * from its account's Likes once a sync request has carried it.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.SocialNetworks
{
    [Serializable]
    [DataContract]
    public class Like
    {
        [DataMember] public readonly int CardId;
        [DataMember] public readonly string GroupId;
        [DataMember] public readonly bool IsLiked;
        [DataMember] public readonly bool IsConfirmed;

        public Like(int cardId, string groupId, bool isLiked, bool isConfirmed)
        {
            CardId = cardId;
            GroupId = groupId;
            IsLiked = isLiked;
            IsConfirmed = isConfirmed;
        }
    }
}
