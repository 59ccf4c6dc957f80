/*
 * Fills the placeholders of a popup resource URL template with the device's locale code, resource
 * platform and coordinate-system width, and replaces {type} with ".zip".
 */
using System;
using BelviRen.Common.Common;
using BelviRen.Common.Utils;
using BelviRen.Social.Services;

namespace BelviRen.Downloading.Icons
{
    public class UrlProvider : IUrlProvider
    {
        private readonly ICoordinateSystemInfoProvider _coordinateSystemProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly LocalizationProvider _localizationProvider;

        public UrlProvider(ICoordinateSystemInfoProvider coordinateSystemProvider, IDeviceInfoProvider deviceInfoProvider, LocalizationProvider localizationProvider)
        {
            _coordinateSystemProvider = coordinateSystemProvider;
            _deviceInfoProvider = deviceInfoProvider;
            _localizationProvider = localizationProvider;
        }
        
        public string SubstituteUrlTemplateForPopupResource(string url)
        {
            // Each placeholder is replaced wherever it appears. With width 1024, "bg_{res}{type}"
            // becomes "bg_1024.zip", so templated resources load as zip scenes.
            return url.Replace("{locale}", _localizationProvider.GetLocaleCode(_deviceInfoProvider.Language))
                .Replace("{platform}", _deviceInfoProvider.ResPlatform)
                .Replace("{res}", _coordinateSystemProvider.CoordinateSystemWidth.ToString())
                .Replace("{type}", ".zip");
        }

    }
}
