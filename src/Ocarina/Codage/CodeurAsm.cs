using System.Collections;
using Ocarina.Plugin;

namespace Ocarina.Codage
{
	/// <summary>
	/// Un élément d'une section : commentaire, étiquette, variable ou instruction.
	/// </summary>
	public abstract class CodeurAsm
	{
		/// <summary>
		/// Rend la ligne OXML de l'élément.
		/// </summary>
		public abstract string ToOXML(ArrayList etiquettes, ParserCXML cxml, ScriptCoder script);

		/// <summary>
		/// Rend l'élément en texte source.
		/// </summary>
		public abstract string ToAsm();
	}
}
