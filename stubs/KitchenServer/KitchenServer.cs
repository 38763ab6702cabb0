// Stand-in for the Braleria Kitchen server (Kitchen Performance Table): a small HTTP server on 127.0.0.1
// serving one point. It keeps the point's stop and boost, counts them down on its own clock, keeps what it
// received, answers 401 to any token but the point's id, and prints one line for each request it takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Braleria.KitchenServer
{
    public sealed class KitchenServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _pointId;
        private readonly bool _updateMenuEnabled;
        private readonly List<Order> _orders = new List<Order>();
        private DateTime _pausedUntil;
        private DateTime _boostedUntil;
        private float _boostRatio;

        public KitchenServer(int port, string pointId, bool updateMenuEnabled)
        {
            _pointId = pointId;
            _updateMenuEnabled = updateMenuEnabled;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            var server = new KitchenServer(int.Parse(args[0]), args[1], args[2] == "on");
            server.Start();
            Console.WriteLine($"Braleria Kitchen server stand-in on http://127.0.0.1:{args[0]}/ for point {args[1]}, menu updates {args[2]}");
            Thread.Sleep(Timeout.Infinite);
        }

        public int Pings { get; private set; }
        public int SettingsRequests { get; private set; }
        public List<Product> Items { get; private set; } = new List<Product>();
        public List<Category> Categories { get; private set; } = new List<Category>();

        public List<Order> Orders
        {
            get { lock (_lock) return _orders.ToList(); }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        Handle(await _listener.GetContextAsync());
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                    {
                        return;
                    }
                }
            });
        }

        public void Dispose() => _listener.Close();

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var route = $"{request.HttpMethod} {request.Url.AbsolutePath.Trim('/')}";
            var body = JsonConvert.DeserializeObject<Body>(new StreamReader(request.InputStream).ReadToEnd()) ?? new Body();
            var status = HttpStatusCode.NoContent;
            object answer = null;
            string held, received = "";
            lock (_lock)
            {
                var now = DateTime.UtcNow;
                if (request.Headers["Authorization"] != _pointId)
                {
                    status = HttpStatusCode.Unauthorized;
                    held = "unknown token";
                }
                else
                {
                    switch (route)
                    {
                        case "GET api/settings":
                            SettingsRequests++;
                            answer = new { updateMenuEnabled = _updateMenuEnabled };
                            break;
                        case "POST api/ping":
                            Pings++;
                            break;
                        case "GET api/status":
                            answer = new { pausedFor = MinutesLeft(_pausedUntil, now), boostedFor = MinutesLeft(_boostedUntil, now), boostRatio = _boostRatio };
                            break;
                        case "POST api/pause":
                            _pausedUntil = now.AddMinutes(body.Minutes);
                            break;
                        case "POST api/resume":
                            _pausedUntil = now;
                            break;
                        case "POST api/boost":
                            _boostedUntil = now.AddMinutes(body.Minutes);
                            _boostRatio = body.Ratio;
                            break;
                        case "POST api/unboost":
                            _boostedUntil = now;
                            _boostRatio = 0;
                            break;
                        case "POST api/items":
                            Items = body.Items;
                            received = string.Join(", ", Items.Select(i => $"{i.Name} in {i.CategoryId}"));
                            break;
                        case "POST api/categories":
                            Categories = body.Categories;
                            received = string.Join(", ", Categories.Select(c => $"{c.Name} {c.Id}"));
                            break;
                        case "POST api/orders":
                            _orders.AddRange(body.Orders);
                            received = string.Join(", ", body.Orders.Select(o => $"#{o.Number} rev {o.Revision}: {string.Join(" + ", o.Items.Select(i => $"{i.Name} x{i.Amount}"))}"));
                            break;
                        default:
                            status = HttpStatusCode.NotFound;
                            break;
                    }

                    held = $"pings: {Pings}; items: {Items.Count} received; categories: {Categories.Count} received; orders: {_orders.Count} received; " +
                           $"paused for {MinutesLeft(_pausedUntil, now)} min; boosted for {MinutesLeft(_boostedUntil, now)} min at {_boostRatio}";
                }
            }

            if (answer != null)
                status = HttpStatusCode.OK;
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {route} -> {(int)status}; {held}" + (received == "" ? "" : $"; received {received}"));
            context.Response.StatusCode = (int)status;
            if (answer != null)
            {
                context.Response.ContentType = "application/json";
                using (var writer = new StreamWriter(context.Response.OutputStream))
                    writer.Write(JsonConvert.SerializeObject(answer));
            }

            context.Response.Close();
        }

        private static int MinutesLeft(DateTime until, DateTime now) => Math.Max(0, (int)Math.Ceiling((until - now).TotalMinutes));

        /// <summary>Any request's body: the fields of each route, read whatever their case.</summary>
        private sealed class Body
        {
            public int Minutes { get; set; }
            public float Ratio { get; set; }
            public List<Product> Items { get; set; }
            public List<Category> Categories { get; set; }
            public List<Order> Orders { get; set; }
        }

        public sealed class Product
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public Guid? CategoryId { get; set; }
        }

        public sealed class Category
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        public sealed class Order
        {
            public Guid Id { get; set; }
            public int Number { get; set; }
            public int Revision { get; set; }
            public List<OrderItem> Items { get; set; }
        }

        public sealed class OrderItem
        {
            public Guid ProductId { get; set; }
            public string Name { get; set; }
            public decimal Amount { get; set; }
        }
    }
}
