/*
 * A card subclass that adds no members. It forwards its arguments to AbstractCard, always passing
 * 0 as the fourth base argument.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.GiftCertificates
{
    [Serializable]
    [DataContract]
    public class GiftCertificateImage : AbstractCard
    {
        public GiftCertificateImage(int id, long version, string previewText, long priority, string imageUrl)
            : base(id, version, previewText, 0, priority, imageUrl)
        {
        }
    }
}
