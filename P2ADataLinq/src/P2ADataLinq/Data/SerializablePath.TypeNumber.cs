namespace P2ADataLinq.Data
{
    /// <summary>SerializablePath: its path type as the number the loaders compare.</summary>
    public partial class SerializablePath
    {
        public int type => (int)(Type ?? 0);
    }
}
