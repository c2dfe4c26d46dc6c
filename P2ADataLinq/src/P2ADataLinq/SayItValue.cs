/*
 * Holds a mutable pair of strings, a name and a value, each null until assigned, with no checks on
 * either.
 */
namespace P2ADataLinq
{
    public class SayItValue
    {
        private string name;
        private string value;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
