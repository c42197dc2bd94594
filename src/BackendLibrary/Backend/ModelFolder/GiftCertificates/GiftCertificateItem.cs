/*
 * A serializable pair of an integer id and a decimal price, both set once by the constructor and
 * kept readonly. Being decimal, prices stay exact.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.GiftCertificates
{
    [Serializable]
    [DataContract]
    public class GiftCertificateItem
    {
        [DataMember] public readonly int Id;

        [DataMember] public readonly decimal Price;

        public GiftCertificateItem(int id, decimal price)
        {
            Id = id;
            Price = price;
        }
    }
}
