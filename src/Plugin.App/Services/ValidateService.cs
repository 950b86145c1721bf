/*
 * Turns the WPF validators into yes/no checks for phone and card numbers. Each call builds a new
 * validator and returns only its IsValid flag. The two-argument Card overload first parses a range
 * text such as "16-20" into minimum and maximum bounds for the range validator.
 */
using Plugin.App.Interfaces;
using Plugin.App.Wpf.Validators;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Wpf.Validators;
using System;
using System.Globalization;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис валидации
    /// </summary>
    public class ValidateService : IValidateService
    {
        /// <summary>
        /// Валидация телефона
        /// </summary>
        /// <param name="phoneNumber">Номер телефона</param>
        /// <returns>True/False</returns>
        public bool Phone(string phoneNumber)
        {
            return new PhoneValidator().Validate(phoneNumber).IsValid;
        }

        /// <summary>
        /// Валидация карты
        /// </summary>
        /// <param name="cardNumber">Номер карты</param>
        /// <returns>True/False</returns>
        public bool Card(string cardNumber)
        {
            return new CardNumberValidator().Validate(cardNumber).IsValid;
        }

        /// <summary>
        /// Валидация карты
        /// </summary>
        /// <param name="cardNumber">Номер карты</param>
        /// <param name="rangeCountChar">Диапозон символов</param>
        /// <returns>True/False</returns>
        public bool Card(string cardNumber, string rangeCountChar)
        {
            // Splitting "16-20" gives ["16","20"], while "18" gives ["18"]. A null range text
            // throws here.
            var rangeCountCharArray = rangeCountChar.Split('-');

            // When there are two or more parts, the first part is the minimum. A single part
            // leaves the minimum at 0.
            var minValue = rangeCountCharArray.Length > 1 ? rangeCountCharArray[0].ToInt(CultureInfo.CurrentCulture) : 0;
            // "16-20" gives 16..20 and "18" gives 0..18. Any parts after the second are ignored.
            // Numbers are parsed with the current culture.
            var maxValue = rangeCountCharArray.Length > 1 ? rangeCountCharArray[1].ToInt(CultureInfo.CurrentCulture) : rangeCountCharArray[0].ToInt(CultureInfo.CurrentCulture);

            return new CardNumberRangeValidator(minValue, maxValue).Validate(cardNumber).IsValid;
        }
    }
}
