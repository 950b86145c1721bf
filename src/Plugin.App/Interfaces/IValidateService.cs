namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис валидации
    /// </summary>
    public interface IValidateService
    {
        /// <summary>
        /// Валидация телефона
        /// </summary>
        bool Phone(string phoneNumber);

        /// <summary>
        /// Валидация карты
        /// </summary>
        bool Card(string cardNumber);

        /// <summary>
        /// Валидация карты с диапазоном символов
        /// </summary>
        bool Card(string cardNumber, string rangeCountChar);
    }
}
