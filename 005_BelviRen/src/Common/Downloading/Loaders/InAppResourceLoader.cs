/*
 * Supplies the in-app message specifics to the shared popup loader: the download id type, the id
 * string, and how a message maps to a URL and a cache path.
 */
using Pulse.Scene;
using System.IO;

namespace BelviRen.Common.Downloading.Loaders
{
    using BelviRen.Downloading;
    using BelviRen.Downloading.Icons;
    using BelviRen.Network.Api.InApp.Dto;

    public class InAppResourceLoader : PopupResourceLoader<InAppMessage>, IInAppResourceLoader
    {
        private const string TypeInApp = "INAPP";
        private readonly IUrlProvider _urlProvider;
        
        public InAppResourceLoader(IDownloadManager downloadManager, IDownloadResourceLoader downloadResourceLoader, IUrlProvider urlProvider, DownloadHelper downloadHelper)
            : base(downloadManager, downloadHelper, downloadResourceLoader)
        {
            _urlProvider = urlProvider;
        }

        protected override DownloadTask CreateDownloadTask(InAppMessage inAppMessage)
        {
            var resourceLocation = _urlProvider.SubstituteUrlTemplateForPopupResource(inAppMessage.ResourceLocation);
            // The extension follows the substituted URL: Id 42 with a URL ending in "{type}"
            // becomes "$CACHE/InApp/42.zip", which the base loader opens as a scene.
            var destination = Path.Combine("$CACHE", "InApp", inAppMessage.Id + Path.GetExtension(resourceLocation));
            return new DownloadTask(new DownloadId(TypeInApp, inAppMessage.Id.GetValueOrDefault().ToString()), resourceLocation, destination);
        }

        protected override string GetId(InAppMessage popupInfo)
        {
            // This must match the id part of the DownloadId above; a missing Id maps to "0" in
            // both.
            return popupInfo.Id.GetValueOrDefault().ToString();
        }

        protected override string DownloadType
        {
            get { return TypeInApp; }
        }
    }
}
