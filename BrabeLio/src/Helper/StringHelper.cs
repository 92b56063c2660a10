using System.Windows;

namespace BrabeLio.Helper
{
    public static class StringHelper
    {
        /// <summary>
        /// An unset check box or radio button (null) counts as unchecked.
        /// </summary>
        public static bool GetValue(bool? value)
        {
            return value ?? false;
        }

        public static void ShowError(string description, string title = "")
        {
            MessageBox.Show(description, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// MessageBox keeps its own captions, so yesButton and noButton are not shown.
        /// </summary>
        public static bool ShowYesNo(string description, string title, string yesButton, string noButton)
        {
            return MessageBox.Show(description, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
