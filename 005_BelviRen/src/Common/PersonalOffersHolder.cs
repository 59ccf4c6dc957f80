/*
 * Keeps the most recent PersonalOfferResponse passed to SetResponse, alongside the resource loader
 * given at construction.
 */
using BelviRen.Common.Downloading.Loaders;
using BelviRen.Social.Network.Api.Payment.Dto;

namespace BelviRen.Common
{
    public class PersonalOffersHolder
    {
        /// <summary>
        /// Null until SetResponse is called; each call replaces the previous response.
        /// </summary>
        private PersonalOfferResponse _response;
        private readonly IPersonalOfferResourceLoader _personalOfferResourceLoader;

        public PersonalOffersHolder(IPersonalOfferResourceLoader personalOfferResourceLoader)
        {
            _personalOfferResourceLoader = personalOfferResourceLoader;
        }

        public void SetResponse(PersonalOfferResponse response)
        {
            _response = response;
        }
    }
}
