/*
 * Pushes the menu to the server: products go to api/items and categories to api/categories. Each
 * call sends the given parameter object as the JSON body of a POST.
 */
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Clients.EvoKitchen.Models.Params;
using RestSharp;

namespace Clients.EvoKitchen.Clients
{
    public sealed class NomenclatureClient : BaseClient, INomenclatureClient
    {
        public NomenclatureClient(EvoKitchenConfig evoKitchenConfig) : base(evoKitchenConfig)
        {
        }

        public IRestResponse SendItems(ItemsParam items) => Execute("api/items", Method.POST, items);

        public IRestResponse SendCategories(CategoriesParam categories) => Execute("api/categories", Method.POST, categories);
    }
}
