/*
 * Lists the dialog kinds: warning, error, congratulation and yes-or-no question.
 */
namespace AccSer.Components
{
    public enum WpfErrorDialogModelErrorType
    {
        IsWarning,
        IsError,
        IsCongratulation,
        IsYesNo,
    }
}
