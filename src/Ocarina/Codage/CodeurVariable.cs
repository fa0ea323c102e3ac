/*
 * Renders one data declaration either as source text or as a VARIABLE element whose bits come from
 * the target's coding plugin.
 */
using System.Collections;
using Ocarina.Plugin;

namespace Ocarina.Codage
{
	public class CodeurVariable : CodeurAsm
	{
		public string nom;
		// type tel qu'il est lu, avec le '.' (.mot)
		public string type;
		public string valeur;
		// null, .global ou .extern
		public string protection;

		public override string ToOXML(ArrayList etiquettes, ParserCXML cxml, ScriptCoder script)
		{
			string code = null;
			// type keeps its dot, as in .mot, hence the dot added before each TYPE name; with no
			// match code stays null and the attribute comes out empty.
			foreach(CodeurType t in cxml.Types)
				if ("."+t.nom == type)
					code = script.GiveMeCode(t.script, valeur, valeur);
			string retour = "<VARIABLE nom=\""+nom+"\" type=\""+type+"\" code=\""+code+"\"";
			if (protection != null)
				retour = retour+" protection=\""+protection+"\"";
			return retour+" />";
		}

		public override string ToAsm()
		{
			string retour = nom+": "+type+" "+valeur;
			if (protection != null)
				retour = retour+" "+protection;
			return retour;
		}
	}
}
