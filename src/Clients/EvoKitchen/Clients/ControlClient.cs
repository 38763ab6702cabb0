/*
 * Controls the kitchen through the server: status is read with a GET to api/status, while pause,
 * resume, boost and unboost are POSTs. The reply to the status GET is deserialized into
 * KitchenStatus.
 */
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Clients
{
    public sealed class ControlClient : BaseClient, IControlClient
    {
        public ControlClient(EvoKitchenConfig evoKitchenConfig) : base(evoKitchenConfig)
        {
        }

        public IRestResponse<KitchenStatus> GetStatus() => Execute<KitchenStatus>("api/status");

        /// <summary>
        /// The anonymous object becomes the JSON body, so Pause(15) sends {"minutes":15}.
        /// </summary>
        public IRestResponse Pause(int minutes) => Execute("api/pause", Method.POST, new { minutes });

        public IRestResponse Resume() => Execute("api/resume", Method.POST);

        /// <summary>
        /// For example, Boost(10, 1.5f) sends minutes 10 and ratio 1.5 in one body.
        /// </summary>
        public IRestResponse Boost(int minutes, float ratio) => Execute("api/boost", Method.POST, new { minutes, ratio });

        public IRestResponse UnBoost() => Execute("api/unboost", Method.POST);
    }
}
