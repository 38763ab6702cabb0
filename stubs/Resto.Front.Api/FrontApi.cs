// Stand-in for the iikoFront plug-in API (Resto.Front.Api): only the members this plug-in calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The class iikoFront creates when it loads a plug-in; disposing it stops the plug-in.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The host's services, set by iikoFront before it creates the plug-in.</summary>
    public static class PluginContext
    {
        public static IPluginLog Log { get; private set; }
        public static IOperationService Operations { get; private set; }
        public static INotificationService Notifications { get; private set; }
        public static IPluginIntegrationService Integration { get; private set; }

        internal static void Set(IPluginLog log, IOperationService operations, INotificationService notifications, IPluginIntegrationService integration)
        {
            Log = log;
            Operations = operations;
            Notifications = notifications;
            Integration = integration;
        }
    }

    public interface IPluginLog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception = null);
    }

    public interface IOperationService
    {
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);
        IReadOnlyList<IProductCategory> GetProductCategories();
        IReadOnlyList<IProduct> GetAllProducts();
        IReadOnlyList<IOrder> GetOrders();
        void AddWarningMessage(string message, string caption, TimeSpan duration);
        ITerminalsGroup GetHostTerminalsGroup();
        bool IsAdministratorLoggedIn();
    }

    public interface INotificationService
    {
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening { get; }
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; }
    }

    public interface IPluginIntegrationService
    {
        /// <summary>The folder where the plug-in keeps its configuration files.</summary>
        string GetConfigsDirectoryPath();
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>The licence module that iikoFront requires before it loads the plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminalsGroup
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProductCategory
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        IProductCategory Category { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// This stub has only New and Closed, unlike iikoFront's OrderStatus, which also has Bill and
    /// Deleted, so code here never meets an order in those states.
    /// </summary>
    public enum OrderStatus
    {
        New,
        Closed
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        int Revision { get; }
        DateTime OpenTime { get; }
        IReadOnlyList<IOrderItem> Items { get; }
    }

    public interface IOrderItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
    }
}
