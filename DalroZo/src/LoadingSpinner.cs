namespace DalroZo
{
    /// <summary>
    /// A busy indicator. It is a Loader1 under another name and keeps Loader1's default style key,
    /// so it draws with Loader1's theme template and FillColor.
    /// </summary>
    public class LoadingSpinner : Loader1
    {
    }
}
