/*
 * Lists the kinds of text a box can hold, and a validator contract whose IsValid reports whether
 * input passes.
 */
namespace AccSer.Components
{
    public enum TextBoxTypes
    {
        StringValue,
        NumberValue,
        MobileValue,
        DecimalValue,
        EmailValue,
        EmailOrPhoneValue,
        PackageNameValue,
        BankCardValue,
        BankAccountNumber,
    }

    public interface IDataValidator
    {
        bool IsValid();
    }
}
