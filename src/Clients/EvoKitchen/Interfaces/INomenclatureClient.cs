/*
 * Lets callers push products and categories without depending on the concrete client.
 */
using Clients.EvoKitchen.Models.Params;
using RestSharp;

namespace Clients.EvoKitchen.Interfaces
{
    public interface INomenclatureClient
    {
        IRestResponse SendItems(ItemsParam items);
        IRestResponse SendCategories(CategoriesParam categories);
    }
}
