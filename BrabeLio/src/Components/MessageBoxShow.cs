/*
 * An interface used only to hold static methods, called as IMessageBoxShow.ShowError. A class that
 * implements it gains no members, because static interface members are reached only through the
 * interface name.
 */
namespace BrabeLio.Components
{
    /// <summary>
    /// Static wrappers that forward to the StringHelper dialogs.
    /// </summary>
    public interface IMessageBoxShow
    {
        public static void ShowError(string description, string title = "")
        {
            Helper.StringHelper.ShowError(description, title);
        }

        public static bool ShowYesNo(string description, string title = "", string yesButton = "تایید", string noButton = "انصراف")
        {
            return Helper.StringHelper.ShowYesNo(description, title, yesButton, noButton);
        }
    }
}
