/*
 * Holds four device strings, set once by the constructor; private setters keep them read-only
 * outside the class.
 */
namespace P2ADataLinq {
    public class USBDeviceInfo
    {
        /// <summary>
        /// Stores arguments as given; null or empty values are not checked.
        /// </summary>
        public USBDeviceInfo(string deviceID, string pnpDeviceID, string description, string friendlyname)
        {
            DeviceID = deviceID;
            PnpDeviceID = pnpDeviceID;
            Description = description;
            FriendlyName = friendlyname;
        }
        public string DeviceID { get; private set; }
        public string PnpDeviceID { get; private set; }
        public string Description { get; private set; }
        public string FriendlyName { get; private set; }
    }
}
