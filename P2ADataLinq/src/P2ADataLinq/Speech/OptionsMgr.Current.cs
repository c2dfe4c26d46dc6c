namespace P2ADataLinq.Speech
{
    public static partial class OptionsMgr
    {
        /// <summary>The interaction options and phrase variables in use.</summary>
        public static OptionsMgrData Current => MgrData ?? (MgrData = new OptionsMgrData());
    }
}
