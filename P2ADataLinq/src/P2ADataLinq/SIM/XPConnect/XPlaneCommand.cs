/*
 * Pairs an X-Plane command string with a readable description, both set once in the constructor
 * and exposed read-only.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    /// <summary>
    /// Represents an X-Plane Command
    /// </summary>
    public sealed class XPlaneCommand
    {
        /// <summary>
        /// Both fields are readonly, so a command and its description cannot change after
        /// construction.
        /// </summary>
        private readonly string _command;
        private readonly string _description;

        public XPlaneCommand(string command, string description)
        {
            _command = command;
            _description = description;
        }

        public string Command
        {
            get { return _command; }
        }

        public string Description
        {
            get { return _description; }
        }
    }
}
