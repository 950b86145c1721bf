using FluentValidation;

namespace Plugin.App.Wpf.Validators
{
    /// <summary>
    /// Валидатор номера карты из цифр с числом символов в диапазоне
    /// </summary>
    public class CardNumberRangeValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="min">Наименьшее число символов</param>
        /// <param name="max">Наибольшее число символов</param>
        public CardNumberRangeValidator(int min, int max)
        {
            // Digits only, at least one, with length between min and max inclusive. Even when min
            // is 0, NotEmpty still rejects an empty string.
            RuleFor(x => x).NotEmpty().Matches("^[0-9]+$").Length(min, max);
        }
    }
}
