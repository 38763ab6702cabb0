/*
 * Snapshot of a menu product: its id, its name and the id of its category, copied once at
 * construction.
 */
using System;
using Resto.Front.Api.Data.Assortment;

namespace Clients.EvoKitchen.Models
{
    /// <summary>
    /// Продукт меню
    /// </summary>
    public class Item
    {
        public Item(IProduct product)
        {
            Id = product.Id;
            Name = product.Name;
            // A product with no category gets a null CategoryId instead of throwing.
            CategoryId = product.Category?.Id;
        }

        public Guid Id { get; }

        public string Name { get; }

        public Guid? CategoryId { get; }
    }
}
