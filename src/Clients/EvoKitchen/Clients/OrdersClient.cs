/*
 * Posts a batch of order summaries, with their TimeId, as JSON to api/orders and returns the raw
 * response.
 */
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Clients.EvoKitchen.Models.Params;
using RestSharp;

namespace Clients.EvoKitchen.Clients
{
    public sealed class OrdersClient : BaseClient, IOrdersClient
    {
        public OrdersClient(EvoKitchenConfig evoKitchenConfig) : base(evoKitchenConfig)
        {
        }

        public IRestResponse SendOrders(OrdersParam orders) => Execute("api/orders", Method.POST, orders);
    }
}
