/*
 * Wraps the kitchen control client for the plugin. GetStatus turns the client's status response
 * into a PointStatus with a minute count and a boost ratio. It never throws: failures and non-OK
 * responses come back as Unconfigured. The boost, unboost, pause and resume methods pass their
 * arguments straight to the client and let its exceptions reach the caller.
 */
using System;
using System.Net;
using Clients.EvoKitchen.Interfaces;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Serilog;

namespace Plugin.App.Services
{
    public sealed class ControlService : IControlService
    {
        private readonly IControlClient _controlClient;
        private readonly ILogger _logger;

        public ControlService(IControlClient controlClient, ILogger logger)
        {
            _controlClient = controlClient;
            _logger = logger;
        }

        /// <summary>
        /// Получает текущий статус кухни.
        /// </summary>
        /// <returns>
        /// Кортеж: 
        /// - PointStatus: статус работы кухни;
        /// - int: время в минутах, на которое точка приостановлена или находится в режиме ускорения;
        /// - float: коэффициент ускорения (если точка в режиме ускорения).
        /// </returns>
        public (PointStatus status, int minutes, float ratio) GetStatus()
        {
            try
            {
                var statusResponse = _controlClient.GetStatus();
                // Any HTTP status other than 200 is reported as Unconfigured with zero minutes and
                // ratio, whatever the body contains.
                if (statusResponse.StatusCode != HttpStatusCode.OK)
                {
                    return (PointStatus.Unconfigured, 0, 0);
                }
                else if (statusResponse.Data?.PausedFor > 0)
                {
                    _logger.Information("Point status: stop for {minutes} min.", statusResponse.Data.PausedFor);
                    return (PointStatus.Stopped, statusResponse.Data.PausedFor, 0);
                }
                else if (statusResponse.Data?.BoostedFor > 0)
                {
                    _logger.Information("Point status: boost for {minutes} min.", statusResponse.Data.BoostedFor);
                    return (PointStatus.Boosted, statusResponse.Data.BoostedFor, statusResponse.Data.BoostRatio);
                }

                // Reached when neither count is positive. If Data is null here, reading BoostedFor
                // throws and the catch below reports Unconfigured.
                _logger.Information("Point status: normal", statusResponse.Data.BoostedFor);
                return (PointStatus.Normal, 0, 0);
            }
            catch (Exception e)
            {
                // Exceptions are logged at Information level and mapped to the same Unconfigured
                // result as a non-OK response, so callers only ever see a status.
                _logger.Information(e, "Failed to get point status: {ErrorMessage}", e.Message);
                return (PointStatus.Unconfigured, 0, 0);
            }
        }

        /// <summary>
        /// The minutes go to the client unchanged, and unlike GetStatus no exception is caught here
        /// or in the other setters.
        /// </summary>
        public void SetBoost(int minutes, float ratio)
        {
            _controlClient.Boost(minutes, ratio);
        }

        public void SetUnBoost()
        {
            _controlClient.UnBoost();
        }

        public void SetPause(int minutes)
        {
            _controlClient.Pause(minutes);
        }

        public void SetResume()
        {
            _controlClient.Resume();
        }
    }
}
