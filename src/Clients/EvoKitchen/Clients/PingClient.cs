/*
 * Sends a POST with no body to api/ping and returns the response.
 */
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Clients
{
    public sealed class PingClient : BaseClient, IPingClient
    {
        public PingClient(EvoKitchenConfig evoKitchenConfig) : base(evoKitchenConfig)
        {
        }

        public IRestResponse SendPing() => Execute("api/ping", Method.POST);
    }
}
