/*
 * Declares two parameterless void calls, one for items and one for categories.
 */
namespace Plugin.App.Interfaces
{
    public interface INomenclatureService
    {
        void TrySendItems();
        void TrySendCategories();
    }
}
