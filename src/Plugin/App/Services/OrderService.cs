/*
 * Sends a batch of orders to the kitchen server and tells the caller whether it was accepted.
 * TrySendOrders converts each order into a summary, tags the batch with a fresh Guid and runs
 * SendOrders under a short Polly retry. SendOrders returns true only on 204 No Content. A missing
 * response (status 0) becomes a TimeoutException, which is the only case that is retried; other
 * failures return false at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models.Order;
using Clients.EvoKitchen.Models.Params;
using Plugin.App.Interfaces;
using Polly;
using Polly.Retry;
using Resto.Front.Api.Data.Orders;
using RestSharp;
using Serilog;

namespace Plugin.App.Services
{
    public sealed class OrderService : IOrderService
    {
        private readonly IOrdersClient _ordersClient;
        private readonly ILogger       _logger;

        public OrderService(IOrdersClient ordersClient, ILogger logger)
        {
            _ordersClient = ordersClient;
            _logger       = logger;
        }

        /// <summary>
        /// Returns false for any non-204 reply or non-timeout exception, and lets TimeoutException
        /// escape so the policy can retry.
        /// </summary>
        private bool SendOrders(OrdersParam orders)
        {
            try
            {
                _logger.Information("Attempt to send list of order versions");
                var response = _ordersClient.SendOrders(orders);

                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    _logger.Information("Attempt has a successful response to sent orders");
                    return true;
                }

                if (response.StatusCode == 0)
                    throw new TimeoutException("Не удалось установить соединение с сервером");

                _logger.Error("Attempt to send orders has an unsuccessful response: {ErrorMessage}", response.ErrorMessage);
                // An error reply is final: returning false ends the policy with no retry.
                return false;
            }
            catch (TimeoutException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while trying to send orders: {ErrorMessage}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true only if some attempt got a 204 reply. The list must not be null, because
        /// the conversion runs outside the try and would throw to the caller.
        /// </summary>
        public bool TrySendOrders(List<IOrder> orders)
        {
            var           timeId   = Guid.NewGuid();
            var           summaries = orders.Select(x => OrderSummary.FromIikoOrder(x)).ToList();
            var           param    = new OrdersParam(summaries, timeId);
            // Set from inside the policy lambda, because Execute with an Action has no return
            // value to carry the result out.
            var           success  = false;

            // Two retries after the first try, 20 seconds apart, give at most 3 attempts and 40
            // seconds of waiting.
            var policy = Policy.Handle<TimeoutException>()
                               .WaitAndRetry(
                                             2,
                                             retryAttempt => TimeSpan.FromSeconds(20),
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
                policy.Execute(() =>
                {
                    success = SendOrders(param);
                });

                return success;
            }
            catch (TimeoutException ex)
            {
                // The third timeout in a row lands here once the retries are used up.
                _logger.Error("Order sending failed with TimeoutException, error message: {ErrorMessage}", ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Order sending failed with error message: {ErrorMessage}", ex.Message);
                return false;
            }
        }
    }
}
