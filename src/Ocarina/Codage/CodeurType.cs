namespace Ocarina.Codage
{
	/// <summary>
	/// Un TYPE du fichier de codage : son nom et le codage (script) de la dll qui le code.
	/// </summary>
	public class CodeurType
	{
		public string nom;
		public string script;
	}
}
