/*
 * Holds an optional IDataValidator and reports valid when none is assigned, otherwise returning
 * that validator's own IsValid result.
 */
namespace AccSer.Components
{
    public class FormValidator
    {
        public FormValidator()
        {
        }

        public IDataValidator Validator { get; set; }

        public bool IsValid()
        {
            if (this.Validator == null)
            {
                return true;
            }
            return this.Validator.IsValid();
        }
    }
}
