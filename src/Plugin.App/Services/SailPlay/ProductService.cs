/*
 * Resolves products from an identifier that is either a GUID or a product number, using a cached
 * number-to-id dictionary. The dictionary is built from all products, drops any number shared by
 * more than one product (these are logged), and expires after 12 hours. Each product change
 * notification stamps the current time. A five-minute timer clears and rebuilds the dictionary
 * once five minutes have passed since the latest stamp, so a burst of changes causes one rebuild.
 * Dispose removes the cache entry and ends both subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Serilog;

namespace Plugin.App.Services.SailPlay;

public sealed class ProductService : IProductService, IDisposable
{
    /// <summary>
    /// Single cache key under which the whole number-to-id dictionary is stored and removed.
    /// </summary>
    private const string FullProductCacheKey = "All pair product id to number";
    private readonly IAppCache _appCache;
    private readonly IOperationService _operationService;
    private readonly ILogger _logger;
    private readonly CompositeDisposable _disposable = new();

    /// <summary>
    /// MinValue means no change is pending; any other value is the time of the latest product
    /// change, written by the notification handler and read by the timer.
    /// </summary>
    private DateTimeOffset _changedProductTime = DateTimeOffset.MinValue;

    public ProductService(IAppCache appCache, IOperationService operationService, INotificationService notificationService,
        ILogger logger)
    {
        _appCache = appCache;
        _operationService = operationService;
        _logger = logger;

        notificationService.ProductChanged.Subscribe(product => { _changedProductTime = DateTimeOffset.Now; })
            .DisposeWith(_disposable);

        // Example: a change at 10:02 is skipped by the 10:05 tick because only 3 minutes have
        // passed, then cleared and rebuilt at the 10:10 tick unless another change moved the
        // stamp.
        Observable.Interval(TimeSpan.FromMinutes(5)).Subscribe(i =>
        {
            if (_changedProductTime == DateTimeOffset.MinValue)
            {
                return;
            }

            if (DateTimeOffset.Now - _changedProductTime < TimeSpan.FromMinutes(5))
            {
                return;
            }

            _appCache.Remove(FullProductCacheKey);
            _changedProductTime = DateTimeOffset.MinValue;
            _logger?.Information("Clear full cache");
            // Refills the cache right away, so the next lookup after the clear finds a built
            // dictionary.
            GetOrAddProductsDictionary();
        }).DisposeWith(_disposable);
    }

    public IProduct GetProductByIdentifier(string identifier)
    {
        // GUID strings go straight to the operation service, and anything else is treated as a
        // product number.
        if (Guid.TryParse(identifier, out var guid))
        {
            return _operationService.TryGetProductById(guid);
        }

        return GetProductByNumber(identifier);
    }

    private IProduct GetProductByNumber(string number)
    {
        var dictionary = GetOrAddProductsDictionary();
        if (dictionary.TryGetValue(number, out var guid))
        {
            return _operationService.TryGetProductById(guid);
        }

        // Null when the number is unknown or was dropped as a duplicate.
        return null;
    }

    public Dictionary<string, Guid> GetOrAddProductsDictionary()
    {
        return _appCache.GetOrAdd(FullProductCacheKey, entry =>
        {
            var products = _operationService.GetAllProducts().Select(item => (item.Id, item.Number, item.Name)).GroupBy(item => item.Number);
            // Example: numbers "1", "1" and "2" give one problem group for "1" and only "2" in the
            // dictionary, so ToDictionary never sees a repeated key.
            var problemProducts = products.Where(item => item.Count() > 1);
            var rightProducts = products.Where(item => item.Count() == 1).SelectMany(item => item);
            if (problemProducts.Any())
            {
                _logger.Warning("Problem products:{ProblemProducts}", problemProducts.ToJson());
            }

            // The 12-hour expiry limits staleness even when no change notification arrives.
            entry.AbsoluteExpiration = DateTimeOffset.Now.AddHours(12);
            _logger.Information("Products have been cached");
            return rightProducts.ToDictionary(item => item.Number, item => item.Id);
        });
    }

    public void Dispose()
    {
        _appCache.Remove(FullProductCacheKey);
        _disposable?.Dispose();
    }
}
