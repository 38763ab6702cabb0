/*
 * Checks the menu upload. When the server has menu updates on, closing a cafe session sends the
 * host's three products and two categories. When they are off, opening a session asks only for
 * settings and sends nothing.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class MenuUploadTests
    {
        [Fact]
        public void SendsEveryProductAndCategoryWhenMenuUpdatesAreOn()
        {
            using (var host = new PluginHost(updateMenuEnabled: true).Start())
            {
                host.Front.CloseCafeSession();
                // The upload happens off the test thread, so this polls until the server holds all
                // three items and both categories.
                PluginHost.WaitFor(() => host.Server.Items.Count == 3 && host.Server.Categories.Count == 2);

                var products = host.Front.GetAllProducts();
                // Assert.Equal on sequences also compares order, so the server must receive
                // products in the front's order with matching category ids.
                Assert.Equal(products.Select(p => (p.Id, p.Name, p.Category.Id)), host.Server.Items.Select(i => (i.Id, i.Name, i.CategoryId.Value)));
                Assert.Equal(host.Front.GetProductCategories().Select(c => (c.Id, c.Name)), host.Server.Categories.Select(c => (c.Id, c.Name)));
            }
        }

        [Fact]
        public void SendsNothingWhenMenuUpdatesAreOff()
        {
            using (var host = new PluginHost(updateMenuEnabled: false).Start())
            {
                host.Front.OpenCafeSession();

                Assert.Equal(1, host.Server.SettingsRequests);
                Assert.Empty(host.Server.Items);
                Assert.Empty(host.Server.Categories);
            }
        }
    }
}
