namespace Ocarina.Plugin
{
	/// <summary>
	/// Contrat d'une dll de codage des types : la première classe de la dll l'implémente.
	/// </summary>
	public interface ScriptCoder
	{
		/// <summary>
		/// Rend les bits (chaîne de 0 et de 1) qui codent valeur selon le codage script ;
		/// lève BadArgument si valeur ne peut pas être codée ainsi. texte est le texte source.
		/// </summary>
		string GiveMeCode(string script, string valeur, string texte);
	}
}
