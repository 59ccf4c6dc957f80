using System.Collections.Generic;

namespace BelviRen.Network
{
    /// <summary>
    /// One endpoint of the server: the request goes to BaseUri joined with RestPath, by HttpMethod,
    /// with the given headers. ServiceName and RestPath are also the keys of the request settings.
    /// </summary>
    public class ServiceAddress
    {
        public ServiceAddress(string baseUri, string restPath, string httpMethod)
            : this(baseUri, null, restPath, httpMethod)
        {
        }

        public ServiceAddress(string baseUri, string serviceName, string restPath, string httpMethod, params KeyValuePair<string, string>[] headers)
        {
            BaseUri = baseUri;
            ServiceName = serviceName;
            RestPath = restPath;
            HttpMethod = httpMethod;
            Headers = headers;
        }

        public string BaseUri { get; private set; }
        public string ServiceName { get; private set; }
        public string RestPath { get; private set; }
        public string HttpMethod { get; private set; }
        public KeyValuePair<string, string>[] Headers { get; private set; }

        public string Uri
        {
            get { return BaseUri.TrimEnd('/') + "/" + RestPath; }
        }
    }
}
