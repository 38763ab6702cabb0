/*
 * Bundles the category list with a TimeId for one POST to api/categories. The list reference is
 * stored as given, not copied.
 */
using System;
using System.Collections.Generic;

namespace Clients.EvoKitchen.Models.Params
{
    public class CategoriesParam
    {
        public CategoriesParam(List<Category> categories, Guid timeId)
        {
            Categories = categories;
            TimeId = timeId;
        }

        public List<Category> Categories { get; }

        public Guid TimeId { get; }
    }
}
