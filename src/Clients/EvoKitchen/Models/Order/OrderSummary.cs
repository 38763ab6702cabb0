/*
 * Flattens a front order into a serializable summary for the server. The Revision is carried over
 * with the rest, so the same order sent twice at different revisions gives two distinct summaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;

namespace Clients.EvoKitchen.Models.Order
{
    /// <summary>
    /// Версия заказа для Kitchen Performance Table
    /// </summary>
    public class OrderSummary
    {
        public Guid Id { get; set; }

        public int Number { get; set; }

        public string Status { get; set; }

        public int Revision { get; set; }

        public DateTime OpenTime { get; set; }

        public List<OrderItemSummary> Items { get; set; }

        /// <summary>
        /// Status becomes the enum member's name through ToString. Items is a new list built by
        /// ToList, and each line reads its product's Id and Name and the item's Amount.
        /// </summary>
        public static OrderSummary FromIikoOrder(IOrder order)
        {
            return new OrderSummary
            {
                Id = order.Id,
                Number = order.Number,
                Status = order.Status.ToString(),
                Revision = order.Revision,
                OpenTime = order.OpenTime,
                Items = order.Items.Select(x => new OrderItemSummary
                {
                    ProductId = x.Product.Id,
                    Name = x.Product.Name,
                    Amount = x.Amount
                }).ToList()
            };
        }
    }
}
