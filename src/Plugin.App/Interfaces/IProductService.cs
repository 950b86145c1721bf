using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис поиска продуктов
    /// </summary>
    public interface IProductService
    {
        /// <summary>
        /// Продукт по идентификатору или номеру
        /// </summary>
        IProduct GetProductByIdentifier(string identifier);

        /// <summary>
        /// Номера продуктов и их идентификаторы
        /// </summary>
        Dictionary<string, Guid> GetOrAddProductsDictionary();
    }
}
