/*
 * Builds download tasks for payment page background images and plugs them into the shared
 * PopupResourceLoader base through three overrides. CreateDownloadTask, GetId and DownloadType all
 * key downloads by the same "PAYMENT_PAGE" type and the page id. The image is picked per screen
 * resolution, its URL goes through the URL provider's template substitution, and the file is
 * cached under a name built from the page id.
 */
using System.IO;
using BelviRen.Common.Downloading.Icons;
using BelviRen.Common.Utils;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Social.Network.Api.Payment.Dto;
using Pulse.Scene;

namespace BelviRen.Common.Downloading.Loaders
{
    public class PaymentPageResourceLoader : PopupResourceLoader<PaymentPage>, IPaymentPageResourceLoader
    {
        /// <summary>
        /// The same string serves as the type in each DownloadId and as DownloadType, so created
        /// tasks and base-class lookups agree.
        /// </summary>
        private const string TypeCompensation = "PAYMENT_PAGE";
        private readonly ICoordinateSystemInfoProvider _coordinateSystemInfoProvider;
        private readonly IUrlProvider _urlProvider;

        public PaymentPageResourceLoader(
			IDownloadManager downloadManager, 
			ICoordinateSystemInfoProvider coordinateSystemInfoProvider,
			DownloadHelper downloadHelper,
			IDownloadResourceLoader downloadResourceLoader,
			IUrlProvider urlProvider)
            : base(downloadManager, downloadHelper, downloadResourceLoader)
        {
            _coordinateSystemInfoProvider = coordinateSystemInfoProvider;
            _urlProvider = urlProvider;
        }

        /// <summary>
        /// Returns null when the page has no usable image. Otherwise, page id 42 with a URL ending
        /// ".png" gives the destination "$CACHE/Payment_page/42.png", joined with the platform's
        /// path separator.
        /// </summary>
        protected override DownloadTask CreateDownloadTask(PaymentPage page)
        {
            var paymentPageImage = GetPaymentPageImage(page);
            if (paymentPageImage == null)
            {
                return null;
            }

            var url = _urlProvider.SubstituteUrlTemplateForPopupResource(paymentPageImage.BackgroundImage);
            var destination = Path.Combine("$CACHE", "Payment_page", page.Id + Path.GetExtension(url));
            return new DownloadTask(new DownloadId(TypeCompensation, page.Id.ToString()), url, destination);
        }

        public override Node CreatePopupNode(PaymentPage popupInfo)
        {
            return base.CreatePopupNode(popupInfo);
        }

        /// <summary>
        /// Picks an image in three passes: the first whose Resolution equals the current coordinate
        /// system height as text (e.g. "1080"), else the first marked "default", else the first in
        /// the list. It returns null for a null page, a null list or an empty list.
        /// </summary>
        private PaymentPageImage GetPaymentPageImage(PaymentPage paymentPage)
        {
            if (paymentPage == null || paymentPage.ImageList == null)
            {
                return null;
            }

            foreach (var pageImage in paymentPage.ImageList)
            {
                if (pageImage.Resolution == _coordinateSystemInfoProvider.CoordinateSystemHeight.ToString())
                {
                    return pageImage;
                }
            }

            foreach (var pageImage in paymentPage.ImageList)
            {
                if (pageImage.Resolution == "default")
                {
                    return pageImage;
                }
            }

            if (paymentPage.ImageList.Count > 0)
            {
                return paymentPage.ImageList[0];
            }

            return null;
        }

        /// <summary>
        /// Must match the id used in the DownloadId above so the base class finds the same
        /// download.
        /// </summary>
        protected override string GetId(PaymentPage page)
        {
            return page.Id.ToString();
        }

        protected override string DownloadType
        {
            get { return TypeCompensation; }
        }
    }
}
