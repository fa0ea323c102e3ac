using System.Collections;
using Ocarina.Plugin;

namespace Ocarina.Codage
{
	public class CodeurEtiquette : CodeurAsm
	{
		// nom tel qu'il est lu, avec le ':' final
		public string nom;

		public override string ToOXML(ArrayList etiquettes, ParserCXML cxml, ScriptCoder script)
		{
			return "<ETIQUETTE nom=\""+nom.TrimEnd(':')+"\" />";
		}

		public override string ToAsm()
		{
			return nom;
		}
	}
}
