namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис корзины SailPlay
    /// </summary>
    public interface ISailPlayBasketService
    {
        /// <summary>
        /// Отправить номенклатуру
        /// </summary>
        void SendNomenclature();
    }
}
