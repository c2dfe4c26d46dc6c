/*
 * Keeps ActiveInfoItem as one static value shared across the application.
 */
namespace WelmeDor
{
    class AppVars
    {
        public static object ActiveInfoItem { get; set; }
    }
}
