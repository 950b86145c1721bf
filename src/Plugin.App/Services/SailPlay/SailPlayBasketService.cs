/*
 * Uploads the product catalogue to a SailPlay basket client. Every top-level group is sent with
 * its whole subtree, then active products with no parent group. Each category is added before the
 * products and subgroups that name it as their parent. A product the client reports as existing is
 * edited instead.
 */
using System.Linq;
using System.Threading.Tasks;
using Clients.SailPlay.Interfaces;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;

namespace Plugin.App.Services.SailPlay;

public sealed class SailPlayBasketService : ISailPlayBasketService
{
    private readonly IOperationService _operationService;
    private readonly IBasketClient _basketClient;

    public SailPlayBasketService(IOperationService operationService, IBasketClient basketClient)
    {
        _operationService = operationService;
        _basketClient = basketClient;
    }

    public void SendNomenclature()
    {
        // Locking the instance keeps concurrent SendNomenclature calls from interleaving their
        // uploads.
        lock (this)
        {
            SendProductGroups();
            SendUngroupedProducts();
        }
    }

    private void SendProductGroups()
    {
        var productGroups = _operationService.GetProductGroups()
            .Where(item => item.TryGetParent() is null);

        // Top-level groups are sent in parallel, while each subtree is walked sequentially within
        // its own branch.
        Parallel.ForEach(productGroups, RecursiveSendProductGroup);
    }

    private void SendUngroupedProducts()
    {
        var products = _operationService.GetAllProducts()
            .Where(item => item.IsActive)
            .Where(item => item.TryGetParent() is null);

        Parallel.ForEach(products, SendProduct);
    }

    private void RecursiveSendProductGroup(IProductGroup parent)
    {
        _basketClient.AddCategory(parent.Name, parent.Number, parent.TryGetParent()?.Number);

        var childProducts = parent.TryGetChildProducts();
        // Inactive products are skipped, and the null-conditional covers groups that return no
        // children.
        childProducts?.Where(item => item.IsActive).ToList().ForEach(SendProduct);

        var childGroups = parent.TryGetChildGroups();
        childGroups?.ToList().ForEach(RecursiveSendProductGroup);
    }

    private void SendProduct(IProduct product)
    {
        var addProductResponse = _basketClient.AddProduct(product.Name, product.Number, product.TryGetParent()?.Number);
        // Adding first and editing when the response text reports an existing product makes each
        // send an insert-or-update.
        if (addProductResponse.Content.Contains("already exist"))
        {
            _basketClient.EditProduct(product.Name, product.Number, product.TryGetParent()?.Number);
        }
    }
}
