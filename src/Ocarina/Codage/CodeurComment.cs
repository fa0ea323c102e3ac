/*
 * Keeps a comment line as read: ToAsm returns it unchanged, and ToOXML XML-escapes it into a
 * COMMENT element's text attribute.
 */
using System.Collections;
using System.Security;
using Ocarina.Plugin;

namespace Ocarina.Codage
{
	public class CodeurComment : CodeurAsm
	{
		public string text;

		public override string ToOXML(ArrayList etiquettes, ParserCXML cxml, ScriptCoder script)
		{
			return "<COMMENT text=\""+SecurityElement.Escape(text)+"\" />";
		}

		public override string ToAsm()
		{
			return text;
		}
	}
}
