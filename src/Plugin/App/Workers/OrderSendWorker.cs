/*
 * Pushes changed orders to the kitchen service once a minute, tracking a revision high-water mark.
 * The constructor seeds the mark from the highest revision among current orders, so orders that
 * exist at startup are not sent, and then starts the timer. Each tick collects the orders whose
 * revision is above the mark and hands them to an IOrderService resolved from the plugin
 * container. The mark advances to their maximum only when sending succeeds. On failure a warning
 * is shown and the mark is kept, so the same orders are picked up again on the next tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Awesome.Worker.Base;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Wpf;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Workers
{
    [Precreation]
    public class OrderSendWorker : BaseWorker
    {
        private readonly IOperationService _operationService;
        /// <summary>
        /// Highest order revision already sent; only orders above it are sent on the next tick.
        /// </summary>
        private int _revision;

        public OrderSendWorker(ILogger logger, IOperationService operationService) : base("OrderSendWorker", TimeSpan.FromMinutes(1), false, logger)
        {
            _operationService = operationService;
            _revision = GetLatestRevision();

            Logger.Information("Order sending worker is started. Last revision found: {Revision}", _revision);
            Start();
        }

        public override void Elapsed()
        {
            Logger.Information("Order sending worker is elapsed.");
            var latestOrders = GetLatestOrders();
            if (latestOrders == null)
            {
                Logger.Information("Orders with a revision higher than {Revision} were not found", _revision);
                return;
            }
            
            // The order service is resolved from the container on every tick rather than injected.
            if (Sdk.Wpf.PluginContext.Container.Resolve<IOrderService>().TrySendOrders(latestOrders))
            {
                // The mark moves only after a successful send, so unsent orders are never skipped.
                _revision = GetLatestRevision(latestOrders);
                Logger.Information("Last revision updated to: {Revision}", _revision);
            }
            else
            {
                _operationService.AddWarningMessage("Не удалось отправить данные на Kitchen Performance Table, проверьте подключение к интернету.", "Braleria Kitchen", TimeSpan.FromSeconds(5));
                Logger.Information("Unable to send orders. Last revision is: {Revision}", _revision);
            }
        }

        private List<IOrder> GetLatestOrders()
        {
            try
            {
                var lastOrders = new List<IOrder>();
                // With a stored revision of 10 and orders at revisions 9, 11 and 14, only the
                // orders at 11 and 14 are selected.
                lastOrders.AddRange(_operationService.GetOrders().Where(x => x.Revision > _revision));

                // Null rather than an empty list means there is nothing to send, and Elapsed
                // returns early on null.
                if (lastOrders.Count < 1)
                {
                    return null;
                }
                Logger.Information("Get list to send {Count} order versions", lastOrders.Count);
                
                return lastOrders;
            }
            catch (ArgumentNullException)
            {
                Logger.Information("The list of orders was not updated with new orders");
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An unexpected error occurred while looking up orders: {ExMessage}", ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Assigns _revision and also returns it. Without a list it scans all current orders, and
        /// DefaultIfEmpty gives 0 when there are none. With a list it takes the maximum of that
        /// list, for example 14 for revisions 11 and 14. The list must be non-empty, which
        /// GetLatestOrders ensures by returning null instead.
        /// </summary>
        private int GetLatestRevision(List<IOrder> orders = null)
        {
            if (orders is null)
            {
                _revision = _operationService.GetOrders().Select(x => x.Revision).DefaultIfEmpty().Max();
                return _revision;
            }
            else
            {
                _revision = orders.Max(x => x.Revision);
                return _revision;
            }
        }
    }
}
