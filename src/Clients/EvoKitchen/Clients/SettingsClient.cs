/*
 * Reads the point's settings with a GET to api/settings, deserializing the reply into Settings.
 */
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using RestSharp;

namespace Clients.EvoKitchen.Clients
{
    public sealed class SettingsClient : BaseClient, ISettingsClient
    {
        public SettingsClient(EvoKitchenConfig evoKitchenConfig) : base(evoKitchenConfig)
        {
        }

        public IRestResponse<Settings> GetSettings() => Execute<Settings>("api/settings");
    }
}
