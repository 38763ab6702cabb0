/*
 * One order line as sent to the server: the product's id and name and the amount taken from the
 * front's order item.
 */
using System;

namespace Clients.EvoKitchen.Models.Order
{
    /// <summary>
    /// Позиция заказа
    /// </summary>
    public class OrderItemSummary
    {
        public Guid ProductId { get; set; }

        public string Name { get; set; }

        public decimal Amount { get; set; }
    }
}
