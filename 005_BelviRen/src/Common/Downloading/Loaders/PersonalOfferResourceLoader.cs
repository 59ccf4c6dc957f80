/*
 * Supplies the personal-offer specifics to the shared popup loader, building the download from the
 * background image of the offer's first image entry.
 */
namespace BelviRen.Common.Downloading.Loaders
{
    using Pulse.Scene;
    using System.IO;
    using BelviRen.Downloading;
    using BelviRen.Downloading.Icons;
    using BelviRen.Social.Network.Api.Payment.Dto;

    public class PersonalOfferResourceLoader : PopupResourceLoader<PersonalOffer>, IPersonalOfferResourceLoader
    {
        private readonly IUrlProvider _urlProvider;
        private const string TypePO = "PO";

        public PersonalOfferResourceLoader(IDownloadManager downloadManager, IDownloadResourceLoader downloadResourceLoader, DownloadHelper downloadHelper, IUrlProvider urlProvider)
            : base(downloadManager, downloadHelper, downloadResourceLoader)
        {
            _urlProvider = urlProvider;
        }
        
        protected override DownloadTask CreateDownloadTask(PersonalOffer offer)
        {
            var offerImage = GetPersonalOfferImage(offer);
            if (offerImage == null)
            {
                // A null task tells the base loader there is nothing to download: IsLoaded then
                // reports false and StartLoadingResource does nothing.
                return null;
            }
            var resourceLocation = _urlProvider.SubstituteUrlTemplateForPopupResource(offerImage.BackgroundImage);
            // Offer 7 with a background URL ending in ".png" is cached at "$CACHE/PO/7.png" and
            // later loaded as a texture, not a scene.
            var destination = Path.Combine("$CACHE", TypePO, offer.Id + Path.GetExtension(resourceLocation));
            return new DownloadTask(new DownloadId(TypePO, offer.Id.ToString()), resourceLocation, destination);
        }

        private PersonalOfferImage GetPersonalOfferImage(PersonalOffer offer)
        {
            if (offer == null || offer.ImageList == null)
            {
                return null;
            }
            // Only the first image is used; a null offer, a null list or an empty list all yield
            // null.
            if (offer.ImageList.Count > 0)
            {
                return offer.ImageList[0];
            }
            return null;
        }

        protected override string GetId(PersonalOffer offer)
        {
            // Uses the same id text as the DownloadId, so retry counting lines up with the
            // download record.
            return offer.Id.ToString();
        }

        protected override string DownloadType
        {
            get { return TypePO; }
        }

        
    }
}
