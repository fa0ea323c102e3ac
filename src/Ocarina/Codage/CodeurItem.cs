namespace Ocarina.Codage
{
	/// <summary>
	/// Un ITEM d'un PARAM : son nom et ses bits.
	/// </summary>
	public class CodeurItem
	{
		public string nom;
		public string code;
	}
}
