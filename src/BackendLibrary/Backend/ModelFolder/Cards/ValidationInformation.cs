using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
	[Serializable]
	[DataContract]
/// <summary>
    /// part-data-object: one of part of all information, 
    /// that needed to generate validation code for loyalty card.
    /// Some backend servers require part-data-object, another - all-in-one-data-object
    /// all-in-one-data-object will be generated on generate-validation-code,
    /// part-data-object - will be assembled from it in validation code
    /// and will be generate, when validation-code-request received.
    /// </summary>
	public class ValidationInformation {
		[DataMember] public readonly int ClientCouponId;
		[DataMember] public readonly long GenerationTimestamp;
        [DataMember] public readonly int ServerId;

        public ValidationInformation(int clientCouponId, long generationTimestamp, int serverId) {
			ClientCouponId = clientCouponId;
			GenerationTimestamp = generationTimestamp;
            ServerId = serverId;
		}

		public override string ToString() {
			return "ValidationInfo {ccid=" + ClientCouponId + ", gts=" + GenerationTimestamp + ", sid=" + ServerId + "}";
		}
		protected bool Equals(ValidationInformation other) {
			return ClientCouponId == other.ClientCouponId;
		}

		public override bool Equals(Object obj) {
			if (ReferenceEquals(null, obj)) {
				return false;
			}
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			if (obj.GetType() != this.GetType()) {
				return false;
			}
			return Equals((ValidationInformation) obj);
		}

		public override int GetHashCode() {
			return ClientCouponId;
		}
	}
}
