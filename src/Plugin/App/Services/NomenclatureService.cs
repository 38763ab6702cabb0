/*
 * Pushes the point's product and category catalogues to the kitchen server. Each public Try method
 * reads its catalogue from the operation service, wraps it with a fresh Guid, and hands it to a
 * private send method under a Polly retry policy. The send methods turn a RestSharp status of 0,
 * which means no HTTP response arrived, into a TimeoutException, so only connection failures are
 * retried. Other failures are logged and swallowed. Retries wait 25 seconds each, up to 75 times,
 * so a dead server keeps the calling thread waiting for about 31 minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using Clients.EvoKitchen.Models.Params;
using Plugin.App.Interfaces;
using Polly;
using Resto.Front.Api;
using RestSharp;
using Serilog;

namespace Plugin.App.Services
{
    public sealed class NomenclatureService : INomenclatureService
    {
        private readonly IOperationService _operationService;
        private readonly INomenclatureClient _nomenclatureClient;
        private readonly ILogger _logger;

        public NomenclatureService(IOperationService operationService, INomenclatureClient nomenclatureClient, ILogger logger)
        {
            _operationService   = operationService;
            _nomenclatureClient = nomenclatureClient;
            _logger             = logger;
        }

        /// <summary>
        /// Sends one batch and reports only through logs or a TimeoutException. A 204 No Content
        /// reply counts as success, status 0 becomes a timeout, and anything else is logged.
        /// </summary>
        private void SendItems(ItemsParam items)
        {
            try
            {
                var response = _nomenclatureClient.SendItems(items);

                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    _logger.Information("Attempt to send {Count} products was successful", items.Items.Count());
                    return;
                }

                // RestSharp reports 0 when no response came back; throwing here is what lets the
                // retry policy in TrySendItems try again.
                if (response.StatusCode == 0)
                    throw new TimeoutException("Не удалось установить соединение с сервером");

                _logger.Error("Attempt to send products has an unsuccessful response: {ErrorMessage}", response.ErrorMessage);
            }
            catch (TimeoutException)
            {
                // Rethrown so the catch-all below does not swallow it; every other exception ends
                // the attempt without a retry.
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error when trying to send products: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// Sends the whole product list in one request and returns normally even after all retries
        /// fail.
        /// </summary>
        public void TrySendItems()
        {
            var          items  = GetItems();
            var          timeId = Guid.NewGuid();
            // The param is built once outside the policy, so every retry resends the same items
            // with the same Guid.
            var          param  = new ItemsParam(items, timeId);

            // 75 retries after the first try give up to 76 attempts with fixed 25-second waits,
            // which is 1875 seconds of waiting in total.
            var policy = Policy.Handle<TimeoutException>()
                           .WaitAndRetry(
                                         75,
                                         retryAttempt => TimeSpan.FromSeconds(25),
                                         (ex, timeSpan, retryNumber, context) =>
                                         {
                                             _logger.Information(
                                                                 "Order sending failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. " +
                                                                 "Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                                                                 ex.GetType(),
                                                                 ex.Message,
                                                                 timeSpan,
                                                                 retryNumber);
                                         });

            try
            {
                policy.Execute(() => SendItems(param));
            }
            catch (Exception ex)
            {
                // Reached with the last TimeoutException once the retries run out; it is logged
                // and not rethrown.
                Log.Error(ex, "Items sending failed.: {ErrorMessage}", ex.Message);
            }
        }

        private void SendCategories(CategoriesParam categories)
        {
            try
            {
                var response = _nomenclatureClient.SendCategories(categories);

                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    _logger.Information("Attempt to send {Count} categories was successful", categories.Categories.Count());
                    return;
                }

                if (response.StatusCode == 0)
                    throw new TimeoutException("Не удалось установить соединение с сервером");

                _logger.Error("Attempt to send categories has an unsuccessful response: {ErrorMessage}", response.ErrorMessage);
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error when trying to send categories: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// Category counterpart of TrySendItems; it builds one fresh-Guid param that is reused
        /// across all attempts.
        /// </summary>
        public void TrySendCategories()
        {
            var          categories = GetCategories();
            var          timeId     = Guid.NewGuid();
            var          param      = new CategoriesParam(categories, timeId);

            // WebSocketException is listed as a trigger alongside TimeoutException; the
            // 76-attempt, 25-second schedule matches the one for items.
            var policy = Policy.Handle<TimeoutException>()
                           .Or<WebSocketException>()
                           .WaitAndRetry(
                                         75,
                                         retryAttempt => TimeSpan.FromSeconds(25),
                                         (ex, timeSpan, retryNumber, context) =>
                                         {
                                             _logger.Information(
                                                                 "Order sending failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. " +
                                                                 "Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                                                                 ex.GetType(),
                                                                 ex.Message,
                                                                 timeSpan,
                                                                 retryNumber);
                                         });

            try
            {
                policy.Execute(() => SendCategories(param));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Categories sending failed.: {ErrorMessage}", ex.Message);
            }
        }

        private List<Category> GetCategories()
        {
            // Each category from the operation service is wrapped in a Category model. ToList
            // enumerates the source once, so the count can be logged and the same list resent on
            // each retry.
            var categories = _operationService.GetProductCategories().Select(x => new Category(x)).ToList();
            _logger.Information("Got a list of {Count} categories", categories.Count);
            return categories;
        }

        private List<Item> GetItems()
        {
            // Wraps whatever products the operation service returns; an empty result still
            // produces an empty list that gets sent.
            var items = _operationService.GetAllProducts().Select(x => new Item(x)).ToList();
            _logger.Information("Got a list of {Count} products", items.Count);
            return items;
        }
    }
}
