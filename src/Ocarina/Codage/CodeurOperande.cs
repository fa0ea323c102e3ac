using System.Collections;

namespace Ocarina.Codage
{
	/// <summary>
	/// Une opérande : son mode d'adressage, son paramètre (registre ou type), sa valeur
	/// (nombre ou étiquette) et les types qui peuvent coder ce nombre.
	/// </summary>
	public class CodeurOperande
	{
		public string mode_adressage;
		public string parametre;
		public string valeur;
		public ArrayList typepossible = new ArrayList();

		public CodeurOperande GetCopy()
		{
			return (CodeurOperande)MemberwiseClone();
		}
	}
}
