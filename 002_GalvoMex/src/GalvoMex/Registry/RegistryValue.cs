/*
 * RegistryValue holds one registry value's name, kind and data, all set once in the constructor.
 */
using Microsoft.Win32;

namespace GalvoMex.Registry
{
	public class RegistryValue
	{
		public string Name { get; private set; }

		public RegistryValueKind Type { get; private set; }

		public object Value { get; private set; }

		public RegistryValue(string name, RegistryValueKind type, object value)
		{
			Name = name;
			Type = type;
			Value = value;
		}
	}
}
