// Stand-in for Awesome.Worker.Base: a worker whose Elapsed() runs on a timer.
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly TimeSpan _period;
        private readonly bool _runAtStart;
        private Timer _timer;

        protected BaseWorker(string name, TimeSpan period, bool runAtStart, ILogger logger)
        {
            _name = name;
            _period = period;
            _runAtStart = runAtStart;
            Logger = logger;
        }

        protected ILogger Logger { get; }

        public abstract void Elapsed();

        /// <summary>Starts the timer: the first run at once when the worker runs at start, else after one period.</summary>
        protected void Start() => _timer = new Timer(_ => Run(), null, _runAtStart ? TimeSpan.Zero : _period, _period);

        private void Run()
        {
            try
            {
                Elapsed();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Worker {Name} failed: {ErrorMessage}", _name, ex.Message);
            }
        }

        public void Dispose() => _timer?.Dispose();
    }
}
