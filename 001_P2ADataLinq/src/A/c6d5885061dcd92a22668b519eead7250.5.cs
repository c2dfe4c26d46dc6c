namespace A
{
    internal static partial class c6d5885061dcd92a22668b519eead7250
    {
    }
}
