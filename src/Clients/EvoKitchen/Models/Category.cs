/*
 * Snapshot of a menu category: Id and Name are copied once from the front's category and cannot
 * change afterwards.
 */
using System;
using Resto.Front.Api.Data.Assortment;

namespace Clients.EvoKitchen.Models
{
    /// <summary>
    /// Категория продуктов меню
    /// </summary>
    public class Category
    {
        public Category(IProductCategory category)
        {
            Id = category.Id;
            Name = category.Name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }
}
