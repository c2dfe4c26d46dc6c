namespace AtcPhraseology
{
    // Runway side words that the phraseology strings lack; they are in the same resources.
    internal partial class PhraseologyResources
    {
        internal static string runwayNameLeft => ResourceManager.GetString("runwayNameLeft", Culture);
        internal static string runwayNameCenter => ResourceManager.GetString("runwayNameCenter", Culture);
        internal static string runwayNameRight => ResourceManager.GetString("runwayNameRight", Culture);
    }
}
