// Stand-in for iikoFront itself (the host): a plain in-memory terminal for the example and the tests.
// It holds the terminal group, the menu, the orders, the plug-ins menu and the warnings shown to the cashier.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public sealed class InMemoryFront : IOperationService, INotificationService, IPluginIntegrationService, ITerminalsGroup, IViewManager, IReceiptPrinter
    {
        private readonly object _lock = new object();
        private readonly string _configsDirectory;
        private readonly List<IProductCategory> _categories = new List<IProductCategory>();
        private readonly List<IProduct> _products = new List<IProduct>();
        private readonly List<IOrder> _orders = new List<IOrder>();
        private readonly Dictionary<string, Action<(IViewManager, IReceiptPrinter)>> _buttons = new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();
        private readonly Subject<(IReceiptPrinter, IViewManager)> _opening = new Subject<(IReceiptPrinter, IViewManager)>();
        private readonly Subject<(IReceiptPrinter, IViewManager)> _closing = new Subject<(IReceiptPrinter, IViewManager)>();
        private int _revision;

        public InMemoryFront(Guid terminalsGroupId, string configsDirectory)
        {
            Id = terminalsGroupId;
            _configsDirectory = configsDirectory;
            PluginContext.Set(Log, this, this, this);
        }

        public Guid Id { get; }
        public ConsoleLog Log { get; } = new ConsoleLog();
        public bool IsAdministrator { get; set; }
        public List<string> Warnings { get; } = new List<string>();

        public IEnumerable<string> Buttons
        {
            get { lock (_lock) return _buttons.Keys.ToList(); }
        }

        public void AddProduct(string categoryName, string name)
        {
            lock (_lock)
            {
                var category = _categories.FirstOrDefault(c => c.Name == categoryName);
                if (category == null)
                    _categories.Add(category = new Category(Guid.NewGuid(), categoryName));
                _products.Add(new Product(Guid.NewGuid(), name, category));
            }
        }

        /// <summary>Opens a new order with one of each named product; the order gets the next revision.</summary>
        public IOrder AddOrder(params string[] productNames)
        {
            lock (_lock)
            {
                var items = productNames.Select(n => (IOrderItem)new OrderItem(_products.First(p => p.Name == n), 1)).ToList();
                var order = new Order(Guid.NewGuid(), _orders.Count + 1, OrderStatus.New, ++_revision, DateTime.Now, items);
                _orders.Add(order);
                return order;
            }
        }

        public void PressButton(string caption)
        {
            Action<(IViewManager, IReceiptPrinter)> callback;
            lock (_lock)
                callback = _buttons[caption];
            callback((this, this));
        }

        public void OpenCafeSession() => _opening.OnNext((this, this));

        public void CloseCafeSession() => _closing.OnNext((this, this));

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback)
        {
            lock (_lock)
                _buttons.Add(caption, callback);
            Log.Info($"Button \"{caption}\" added to the plug-ins menu");
            return Disposable.Create(() =>
            {
                lock (_lock)
                    _buttons.Remove(caption);
                Log.Info($"Button \"{caption}\" removed from the plug-ins menu");
            });
        }

        public IReadOnlyList<IProductCategory> GetProductCategories()
        {
            lock (_lock) return _categories.ToList();
        }

        public IReadOnlyList<IProduct> GetAllProducts()
        {
            lock (_lock) return _products.ToList();
        }

        public IReadOnlyList<IOrder> GetOrders()
        {
            lock (_lock) return _orders.ToList();
        }

        /// <summary>
        /// Here the message is only kept in Warnings and printed to the console. iikoFront itself
        /// shows it on screen to the cashier.
        /// </summary>
        public void AddWarningMessage(string message, string caption, TimeSpan duration)
        {
            lock (_lock)
                Warnings.Add(message);
            Console.WriteLine($"[shown to the cashier for {duration.TotalSeconds}s] {caption}: {message}");
        }

        public ITerminalsGroup GetHostTerminalsGroup() => this;

        public bool IsAdministratorLoggedIn() => IsAdministrator;

        public IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionOpening => _opening;

        public IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing => _closing;

        public string GetConfigsDirectoryPath() => _configsDirectory;

        /// <summary>The host's log: writes to the console and keeps each line.</summary>
        public sealed class ConsoleLog : IPluginLog
        {
            private readonly List<string> _lines = new List<string>();

            public IReadOnlyList<string> Lines
            {
                get { lock (_lines) return _lines.ToList(); }
            }

            public void Info(string message) => Write("INFO", message);

            public void Warn(string message) => Write("WARN", message);

            public void Error(string message, Exception exception = null) => Write("ERROR", exception == null ? message : $"{message} {exception}");

            private void Write(string level, string message)
            {
                var line = $"{level} {message}";
                lock (_lines)
                    _lines.Add(line);
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}");
            }
        }

        private sealed class Category : IProductCategory
        {
            public Category(Guid id, string name) => (Id, Name) = (id, name);

            public Guid Id { get; }
            public string Name { get; }
        }

        private sealed class Product : IProduct
        {
            public Product(Guid id, string name, IProductCategory category) => (Id, Name, Category) = (id, name, category);

            public Guid Id { get; }
            public string Name { get; }
            public IProductCategory Category { get; }
        }

        private sealed class OrderItem : IOrderItem
        {
            public OrderItem(IProduct product, decimal amount) => (Product, Amount) = (product, amount);

            public IProduct Product { get; }
            public decimal Amount { get; }
        }

        private sealed class Order : IOrder
        {
            public Order(Guid id, int number, OrderStatus status, int revision, DateTime openTime, IReadOnlyList<IOrderItem> items)
                => (Id, Number, Status, Revision, OpenTime, Items) = (id, number, status, revision, openTime, items);

            public Guid Id { get; }
            public int Number { get; }
            public OrderStatus Status { get; }
            public int Revision { get; }
            public DateTime OpenTime { get; }
            public IReadOnlyList<IOrderItem> Items { get; }
        }
    }
}
