/*
 * A coupon card that also carries a serialized list of Outlet objects, set once by the
 * constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class PosOnMapCard : Coupon
    {
        [DataMember]
        public List<Outlet> Outlets;

        public PosOnMapCard(int id, long version, string previewText, string shortDescription, string offerDetails, int priority, int sectionId, List<Outlet> outlets, string imageUrl)
            : base(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl)
        {
            Outlets = outlets;
        }

        /// <summary>
        /// Adds the outlet count after the base description. Because it reads Outlets.Count, it
        /// needs a non-null Outlets list.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("PosOnMapCard");
            sb.Append(base.ToString());
            sb.AppendLine(" - outletsCount: " + Outlets.Count);
            return sb.ToString();
        }
    }
}
