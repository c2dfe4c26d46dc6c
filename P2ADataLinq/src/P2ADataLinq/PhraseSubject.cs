using System;

namespace P2ADataLinq
{
    /// <summary>
    /// Support class for ControllerInteractionSubject, holding
    /// a named subject and its value.
    /// </summary>
    public class PhraseSubject
	{
		private string _name;
		private string _value;

		public PhraseSubject()
		{
		}

		/// <summary>
		/// Stores the arguments as given; null or empty names and values are kept unchanged, since
		/// nothing here checks them.
		/// </summary>
		public PhraseSubject(String Name, String Value)
		{
			_name = Name;
			_value = Value;
		}

		public string Name { get => _name; set => _name = value; }
		public string Value { get => _value; set => _value = value; }
	}

}
