namespace A
{
    internal static partial class EspStrategies
    {
    }
}
