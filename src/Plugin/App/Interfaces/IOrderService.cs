/*
 * Declares one call that takes a list of front orders and returns a bool.
 */
using System.Collections.Generic;
using Clients.EvoKitchen.Models.Order;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    public interface IOrderService
    {
        bool TrySendOrders(List<IOrder> orders);
    }
}
