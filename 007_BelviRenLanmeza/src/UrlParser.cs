/*
 * Splits a URL's query string into a dictionary of names and values and looks up single parameters
 * from it. Values are returned as written, without decoding.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Lanmeza
{
    public static class UrlParser
    {
        public static Dictionary<string, string> GetUrlParameters(string url)
        {
            var result = new Dictionary<string, string>();
            var paramsSearchQuery = string.Empty;            
            // Only the text after the first '?' is parsed; if there is no '?', the whole string is
            // parsed.
            paramsSearchQuery = url.Contains("?") ? url.Remove(0, url.IndexOf("?") + 1) : url;

            var queryParams = paramsSearchQuery.Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var queryParam in queryParams)
            {
                // Empty pieces are dropped and anything after a second '=' is ignored. So
                // "x=1&y&=5&x=2" gives x="2" (later duplicates win), y="" and 5="".
                var splitedParams = queryParam.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitedParams.Length == 0) continue;

                result[splitedParams[0]] = splitedParams.Length > 1 ? splitedParams[1] : string.Empty;
            }

            return result;
        }

        public static string GetParameterValueOrDefault(string url, string parameterName, string defaultValue = null)
        {
            string value;
            if (GetUrlParameters(url).TryGetValue(parameterName, out value))
            {
                return value;
            }

            return defaultValue;
        }
    }
}
