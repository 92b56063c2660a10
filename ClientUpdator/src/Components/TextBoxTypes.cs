/*
 * Input modes that set how MjTextBox filters keys and checks its text. Modes 5 to 8 get no special
 * handling.
 */
namespace ClientUpdator.Components
{
    public enum TextBoxTypes
    {
        StringValue = 0,
        NumberValue = 1,
        MobileValue = 2,
        DecimalValue = 3,
        EmailValue = 4,
        EmailOrPhoneValue = 5,
        PackageNameValue = 6,
        BankCardValue = 7,
        BankAccountNumber = 8
    }
}
