using RestSharp;

namespace Clients.SailPlay.Interfaces;

/// <summary>Выгрузка номенклатуры в корзину SailPlay.</summary>
public interface IBasketClient
{
    /// <summary>Добавить категорию.</summary>
    IRestResponse AddCategory(string name, string number, string parentNumber);

    /// <summary>Добавить товар.</summary>
    IRestResponse AddProduct(string name, string number, string parentNumber);

    /// <summary>Изменить товар.</summary>
    IRestResponse EditProduct(string name, string number, string parentNumber);
}
