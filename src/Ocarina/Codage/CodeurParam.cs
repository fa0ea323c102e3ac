using System.Collections;

namespace Ocarina.Codage
{
	/// <summary>
	/// Un PARAM du fichier de codage : un groupe de CodeurItem (registres, suffixes).
	/// </summary>
	public class CodeurParam
	{
		public string nomglobal;
		public ArrayList LISTE_ITEM = new ArrayList();
	}
}
