using System;

namespace Ocarina.Plugin
{
	/// <summary>
	/// Levée par ScriptCoder.GiveMeCode quand une valeur ne peut pas être codée.
	/// </summary>
	public class BadArgument : Exception
	{
		public BadArgument(string message) : base(message)
		{
		}
	}
}
