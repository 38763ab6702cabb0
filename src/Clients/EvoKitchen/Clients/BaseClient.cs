/*
 * Sends requests to the Braleria Kitchen server on behalf of the derived clients, which only
 * choose a resource, an HTTP method and an optional body. Each request takes its base address from
 * the configuration's Server and its Authorization header from Token. Any unsuccessful response is
 * logged as a warning and then returned unchanged, so callers still decide what to do by checking
 * IsSuccessful.
 */
using Clients.EvoKitchen.Models;
using RestSharp;
using Serilog;

namespace Clients.EvoKitchen.Clients
{
    /// <summary>
    /// Базовый клиент сервера Braleria Kitchen: адрес и токен точки берет из конфигурации
    /// </summary>
    public abstract class BaseClient
    {
        private readonly EvoKitchenConfig _evoKitchenConfig;

        protected BaseClient(EvoKitchenConfig evoKitchenConfig)
        {
            _evoKitchenConfig = evoKitchenConfig;
        }

        protected IRestResponse Execute(string resource, Method method, object body = null)
        {
            // A new RestClient is built on every call, so a Server value changed in the same
            // config object is used from the next request on.
            return LogFailure(new RestClient(_evoKitchenConfig.Server).Execute(CreateRequest(resource, method, body)));
        }

        /// <summary>
        /// Always a GET, with no body; RestSharp deserializes the reply into T.
        /// </summary>
        protected IRestResponse<T> Execute<T>(string resource) where T : new()
        {
            return LogFailure(new RestClient(_evoKitchenConfig.Server).Execute<T>(CreateRequest(resource, Method.GET, null)));
        }

        private RestRequest CreateRequest(string resource, Method method, object body)
        {
            var request = new RestRequest(resource, method);
            // A null Token is sent as an empty header value rather than leaving the header out.
            request.AddHeader("Authorization", _evoKitchenConfig.Token ?? string.Empty);
            if (body != null)
            {
                request.AddJsonBody(body);
            }

            return request;
        }

        /// <summary>
        /// Network errors and non-success status codes both come back with IsSuccessful false and
        /// are logged here.
        /// </summary>
        private static TResponse LogFailure<TResponse>(TResponse response) where TResponse : IRestResponse
        {
            if (!response.IsSuccessful)
            {
                Log.Warning("Braleria Kitchen {Method} {Resource} failed: {StatusCode} {ErrorMessage}",
                    response.Request.Method, response.Request.Resource, (int)response.StatusCode, response.ErrorMessage);
            }

            return response;
        }
    }
}
