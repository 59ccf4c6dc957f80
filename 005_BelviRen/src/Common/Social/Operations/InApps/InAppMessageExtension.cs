/*
 * Copies an in-app message's action parameters into a new dictionary and returns an empty one when
 * there are none; a repeated key keeps its last value because the indexer overwrites.
 */
using System.Collections.Generic;
using BelviRen.Network.Api.InApp.Dto;

namespace BelviRen.Common.Social.Operations.InApps
{
    public static class InAppMessageExtension
    {
        public static IDictionary<string, string> ExtractParameters(this InAppMessage message)
        {
            var result = new Dictionary<string, string>();
            if (message.ActionParams == null)
            {
                return result;
            }
            foreach (var item in message.ActionParams)
            {
                result[item.Key] = item.Value;
            }
            return result;
        }
    }
}
