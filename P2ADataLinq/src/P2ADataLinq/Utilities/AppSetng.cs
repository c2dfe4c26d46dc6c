namespace P2ADataLinq
{
    /// <summary>
    /// An entry of Settings.AppSetngs. Both Settings copies name it (WelmeDor's reaches it through its
    /// using P2ADataLinq). Nothing adds entries or reads their members, so the list stays empty
    /// and Settings.GetBooleanValue answers its default.
    /// </summary>
    public class AppSetng
    {
    }
}
