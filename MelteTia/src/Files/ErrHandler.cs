/*
 * Reports an error to the user by showing its text in a message box.
 */
using System.Windows;

namespace Files
{
    /// <summary>
    /// 錯誤回報：以訊息框顯示
    /// </summary>
    public static class ErrHandler
    {
        public static void Show(string Discription)
        {
            MessageBox.Show(Discription);
        }
    }
}
