/*
 * FluentValidation rules that each check one string, a phone number or a card number.
 */
using FluentValidation;

namespace Plugin.Sdk.Wpf.Validators
{
    /// <summary>Телефон: +7, 7 или 8 и 10 цифр.</summary>
    public class PhoneValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Example: +79991234567 and 89991234567 pass, while ten digits with no prefix fail.
        /// </summary>
        public PhoneValidator() => RuleFor(x => x).NotEmpty().Matches(@"^(\+7|7|8)\d{10}$").WithName("Телефон");
    }

    /// <summary>Номер карты: только цифры.</summary>
    public class CardNumberValidator : AbstractValidator<string>
    {
        public CardNumberValidator() => RuleFor(x => x).NotEmpty().Matches(@"^\d+$").WithName("Номер карты");
    }
}
