/*
 * Four message kinds: warning, error, congratulation, and a yes/no question.
 */
namespace ClientUpdator.Components
{
    public enum WpfErrorDialogModelErrorType
    {
        IsWarning,
        IsError,
        IsCongratulation,
        IsYesNo
    }
}
