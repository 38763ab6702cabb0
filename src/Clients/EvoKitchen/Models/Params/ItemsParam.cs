/*
 * Bundles the product list with a TimeId for one POST to api/items. The list is stored by
 * reference.
 */
using System;
using System.Collections.Generic;

namespace Clients.EvoKitchen.Models.Params
{
    public class ItemsParam
    {
        public ItemsParam(List<Item> items, Guid timeId)
        {
            Items = items;
            TimeId = timeId;
        }

        public List<Item> Items { get; }

        public Guid TimeId { get; }
    }
}
