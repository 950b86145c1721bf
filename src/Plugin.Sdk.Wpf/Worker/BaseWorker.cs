/*
 * Runs Elapsed periodically on a timer and skips a tick while the previous run is still busy.
 * Exceptions from a run are logged, not rethrown. Start creates the timer only once, and Dispose
 * stops it and then waits for any run in progress. _sync guards the timer field, and _running is
 * held while Elapsed runs.
 */
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base;

/// <summary>Периодическая задача на таймере, один запуск Elapsed за раз.</summary>
public abstract class BaseWorker : IDisposable
{
    private readonly object _sync = new();
    private readonly object _running = new();
    private readonly string _name;
    private readonly TimeSpan _interval;
    private readonly bool _runImmediately;
    private Timer _timer;
    private volatile bool _disposed;

    protected BaseWorker(string name, TimeSpan interval, bool runImmediately, ILogger logger)
    {
        _name = name;
        _interval = interval;
        _runImmediately = runImmediately;
        Logger = logger;
    }

    protected ILogger Logger { get; }

    /// <summary>Запускает таймер.</summary>
    public void Start()
    {
        lock (_sync)
        {
            // A repeated Start, or a Start after Dispose, does nothing.
            if (!_disposed && _timer == null)
                _timer = new Timer(OnTick, null, _runImmediately ? TimeSpan.Zero : _interval, _interval);
        }
    }

    /// <summary>Работа по таймеру.</summary>
    public abstract void Elapsed();

    /// <summary>Останавливает таймер и ждёт текущий Elapsed.</summary>
    public virtual void Dispose()
    {
        lock (_sync)
        {
            _disposed = true;
            _timer?.Dispose();
            _timer = null;
        }

        // Taking and releasing _running waits for an ongoing Elapsed to finish; a Dispose called
        // from inside Elapsed passes straight through because Monitor is reentrant.
        lock (_running)
        {
        }
    }

    private void OnTick(object state)
    {
        if (!Monitor.TryEnter(_running))
            return; // предыдущий запуск ещё идёт

        try
        {
            // A tick already queued before Dispose can still arrive, and this check stops it from
            // running Elapsed.
            if (!_disposed)
                Elapsed();
        }
        catch (Exception exception)
        {
            Logger?.Error(exception, "[{WorkerName}] {Message}", _name, exception.Message);
        }
        finally
        {
            Monitor.Exit(_running);
        }
    }
}
