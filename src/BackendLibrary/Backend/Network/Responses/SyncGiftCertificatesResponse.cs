/*
 * Reads a gift certificate sync: the data version, the certificate images with their own versions,
 * priorities and image URLs, and the purchasable items with their prices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SyncGiftCertificatesResponse : Response
    {
        public long Version { get; private set; }
        public List<GiftCertificateImage> GiftCertificatesImages { get; private set; }
        public List<GiftCertificateItem> GiftCertificateItems { get; private set; }

        public SyncGiftCertificatesResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Version = RootElement.Long("version");
            GiftCertificatesImages = RootElement.Items("gift-certificates-images", image => new GiftCertificateImage(image.Int("id"),
                image.Long("version"), image.GetCData("preview-text"), image.Long("priority"), image.GetAttributeValue("image-url")));
            // The price goes through Convert.ToDecimal with the invariant culture, so "199.50"
            // becomes 199.50m whatever the device locale. A missing attribute gives 0, and a
            // malformed one throws FormatException.
            GiftCertificateItems = RootElement.Items("gift-certificate-items", item => new GiftCertificateItem(item.Int("id"),
                Convert.ToDecimal(item.GetAttributeValue("price"), CultureInfo.InvariantCulture)));
        }
    }
}
