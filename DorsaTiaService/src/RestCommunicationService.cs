/*
 * Sends HTTP requests to one endpoint through RestSharp.Portable and returns either the body or a
 * ContractResult<T> wrapper. Each method builds and disposes its own RestClient, adds a no-cache
 * header, attaches the parameters, then runs the synchronous Execute on a thread-pool task. The
 * GET overloads return the deserialized data or the raw body text. The POST overloads also merge
 * caller headers and hand the whole response to ContractResult<T>. Apart from the endpoint string,
 * no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTia.Service.Contract;
using RestSharp.Portable;
using RestSharp.Portable.HttpClient;

namespace DorsaTia.Service
{
    public class RestCommunicationService
    {
        /// <summary>
        /// Requests add no resource path, so every call targets exactly this address.
        /// </summary>
        protected readonly string _endpoint;

        public RestCommunicationService(string endpoint)
        {
            _endpoint = endpoint;
        }

        public async Task<T> Get<T>(string parameters)
        {
            using (var restClient = new RestClient(_endpoint))
            {
                var request = new RestRequest(Method.GET);

                request.AddHeader("cache-control", "no-cache");

                // "a=1&b=2" becomes parameters a=1 and b=2. Every pair needs an '=', or items[1]
                // throws IndexOutOfRangeException; an empty string fails the same way. Text after
                // a second '=' is dropped, so "k=x=y" sends k=x.
                foreach (var item in parameters.Split('&'))
                {
                    var items = item.Split('=');
                    request.AddParameter(items[0], items[1]);
                }

                // Task.Run moves the blocking Execute off the awaiting caller's thread; Data holds
                // the body deserialized into T.
                var response = await Task.Run(() => restClient.Execute<T>(request));

                return response.Data;
            }
        }

        public async Task<T> Get<T>(List<Parameter> parameters)
        {
            using (var restClient = new RestClient(_endpoint))
            {
                var request = new RestRequest(Method.GET);

                request.AddHeader("cache-control", "no-cache");

                foreach (var item in parameters)
                {
                    request.AddParameter(item);
                }

                var response = await Task.Run(() => restClient.Execute<T>(request));

                return response.Data;
            }
        }

        public async Task<string> Get(List<Parameter> parameters)
        {
            using (var restClient = new RestClient(_endpoint))
            {
                var request = new RestRequest(Method.GET);

                request.AddHeader("cache-control", "no-cache");

                foreach (var item in parameters)
                {
                    request.AddParameter(item);
                }

                var response = await Task.Run(() => restClient.Execute(request));

                // ReadString decodes the raw response body as text instead of deserializing it.
                return response.ReadString();
            }
        }

        public async Task<string> Get(string parameters)
        {
            using (var restClient = new RestClient(_endpoint))
            {
                var request = new RestRequest(Method.GET);

                request.AddHeader("cache-control", "no-cache");

                // Same parsing rules as the generic string overload: each '&'-separated piece must
                // contain '='.
                foreach (var item in parameters.Split('&'))
                {
                    var items = item.Split('=');
                    request.AddParameter(items[0], items[1]);
                }

                var response = await Task.Run(() => restClient.Execute(request));

                return response.ReadString();
            }
        }

        /// <summary>
        /// A timeout, when given, limits the whole request; otherwise the client's default applies.
        /// </summary>
        public async Task<ContractResult<T>> Post<T>(List<Parameter> parameters, Dictionary<string, string> header = null, TimeSpan timeout = default(TimeSpan))
        {
            using (var restClient = new RestClient(_endpoint))
            {
                // default(TimeSpan) is zero, so passing TimeSpan.Zero also leaves the client's own
                // timeout in place.
                if (timeout != default(TimeSpan))
                    restClient.Timeout = timeout;

                var request = new RestRequest(Method.POST);
                request.AddHeader("cache-control", "no-cache");

                if (header != null)
                {
                    foreach (var item in header)
                    {
                        // AddOrUpdateHeader lets a caller's "cache-control" entry replace the
                        // no-cache header added above, and it replaces rather than duplicates
                        // repeated keys.
                        request.AddOrUpdateHeader(item.Key, item.Value);
                    }
                }

                foreach (var item in parameters)
                {
                    request.AddParameter(item);
                }

                var response = await Task.Run(() => restClient.Execute(request));

                // The full response is passed on, so ContractResult<T> decides how status and body
                // are read.
                return new ContractResult<T>(response);
            }
        }

        /// <summary>
        /// Follows the same header and parameter steps as Post&lt;T&gt;, but offers no timeout
        /// option.
        /// </summary>
        public async Task<ContractResult<T>> Post<T, T2>(List<Parameter> parameters, T2 entity, Dictionary<string, string> header = null)
        {
            using (var restClient = new RestClient(_endpoint))
            {
                var request = new RestRequest(Method.POST);
                request.AddHeader("cache-control", "no-cache");

                if (header != null)
                {
                    foreach (var item in header)
                    {
                        request.AddOrUpdateHeader(item.Key, item.Value);
                    }
                }

                foreach (var item in parameters)
                {
                    request.AddParameter(item);
                }

                var response = await Task.Run(() => restClient.Execute(request));

                return new ContractResult<T>(response);
            }
        }

        public void Post2(List<Parameter> parameters, Dictionary<string, string> header = null)
        {
            using (var restClient = new RestClient(_endpoint))
            {
                var request = new RestRequest(Method.POST);
                request.AddHeader("cache-control", "no-cache");

                if (header != null)
                {
                    foreach (var item in header)
                    {
                        request.AddOrUpdateHeader(item.Key, item.Value);
                    }
                }

                foreach (var item in parameters)
                {
                    request.AddParameter(item);
                }

                // Result blocks the calling thread until the request finishes, and any failure
                // surfaces wrapped in an AggregateException. The response is not returned to the
                // caller.
                var response = Task.Run(() => restClient.Execute(request)).Result;
            }
        }
    }
}
