using System;

namespace Ocarina.Codage
{
	/// <summary>
	/// Levée par ParserCXML.LoadConfig quand le fichier de codage ne définit pas le type adress.
	/// </summary>
	public class ExceptionCXML : Exception
	{
		public ExceptionCXML() : base("le type adress n'est pas défini")
		{
		}
	}
}
