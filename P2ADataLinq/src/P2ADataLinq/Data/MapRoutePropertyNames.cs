namespace P2ADataLinq.Data
{
    /// <summary>Property names raised in property-change notifications.</summary>
    public static class MapRoutePropertyNames
    {
        public const string Tag = nameof(Tag);
        public const string Color = nameof(Color);
        public const string Width = nameof(Width);
    }
}
