/*
 * Bundles order summaries with a TimeId for one POST to api/orders. The list is held by reference,
 * so later changes to it show up here.
 */
using System;
using System.Collections.Generic;
using Clients.EvoKitchen.Models.Order;

namespace Clients.EvoKitchen.Models.Params
{
    public class OrdersParam
    {
        public OrdersParam(List<OrderSummary> orders, Guid timeId)
        {
            Orders = orders;
            TimeId = timeId;
        }

        public List<OrderSummary> Orders { get; }

        public Guid TimeId { get; }
    }
}
