/*
 * Holds one process-wide untyped value that any code can read or replace.
 */
namespace WelmeDor
{
  internal class AppVars
  {
    public static object ActiveInfoItem { get; set; }
  }
}
