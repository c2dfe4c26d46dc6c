/*
 * Holds one settable addon_id string and no other data.
 */
namespace P2ADataLinq.Navigraph
{
    public class NavigraphAddonDescriptor
    {
        public NavigraphAddonDescriptor()
        {
        }
        public string addon_id { get; set; }
    }
}
