/*
 * A mutable data holder. Each public string property reads and writes its own private field, with
 * no validation or other logic.
 */
namespace P2ADataLinq.Navigraph
{
    public class NavigraphFileDescriptor
    {
        private string _file_id;
        private string _key;
        private string _hash;
        private string _signed_url;

        public string file_id { get => _file_id; set => _file_id = value; }
        public string key { get => _key; set => _key = value; }
        public string hash { get => _hash; set => _hash = value; }
        public string signed_url { get => _signed_url; set => _signed_url = value; }
    }
}
