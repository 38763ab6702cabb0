/*
 * Lets callers send order batches without depending on the concrete client.
 */
using Clients.EvoKitchen.Models.Params;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
    public interface IOrdersClient
    {
        IRestResponse SendOrders(OrdersParam orders);
    }
}
