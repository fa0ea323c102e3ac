using System;
using System.Collections;
using Ocarina.Plugin;

namespace Ocarina.Codage
{
	/// <summary>
	/// Une instruction : lue dans la source, ou profil du fichier de codage.
	/// </summary>
	public class CodeurInst : CodeurAsm
	{
		public string nom;
		// groupe de suffixes du nom, null si le nom n'en prend pas
		public string param_nom;
		public ArrayList LISTE_OPERANDE = new ArrayList();
		// morceaux du codage : $N, nom d'un PARAM ou bits fixes
		public ArrayList LISTE_CODAGE = new ArrayList();

		/// <summary>
		/// Copie qui a sa propre liste de copies des opérandes ; LISTE_CODAGE reste partagée.
		/// </summary>
		public CodeurInst GetCopy()
		{
			CodeurInst copie = (CodeurInst)MemberwiseClone();
			copie.LISTE_OPERANDE = new ArrayList();
			foreach(CodeurOperande oper in LISTE_OPERANDE)
				copie.LISTE_OPERANDE.Add(oper.GetCopy());
			return copie;
		}

		/// <summary>
		/// $N : l'opérande N, par le script de son type (une étiquette reste telle quelle) ou par
		/// le code de son registre ; nom d'un PARAM : le code de l'item qui termine le nom ;
		/// le reste est recopié.
		/// </summary>
		public override string ToOXML(ArrayList etiquettes, ParserCXML cxml, ScriptCoder script)
		{
			string code = "";
			foreach(string morceau in LISTE_CODAGE)
			{
				string bits = morceau;
				string registre = null;
				if (morceau.StartsWith("$"))
				{
					CodeurOperande oper = (CodeurOperande)LISTE_OPERANDE[int.Parse(morceau.Substring(1))-1];
					string[] chemin = oper.parametre.Split('.');
					registre = chemin[chemin.Length-1].TrimStart('%');
					foreach(CodeurType type in cxml.Types)
						if (type.nom == oper.parametre)
						{
							registre = null;
							bits = Char.IsLetter(oper.valeur[0]) ? oper.valeur : script.GiveMeCode(type.script, oper.valeur, oper.valeur);
						}
				}
				foreach(CodeurParam param in cxml.Parametres)
					foreach(CodeurItem item in param.LISTE_ITEM)
						if (item.nom == registre || (param.nomglobal == morceau && nom.EndsWith(item.nom)))
							bits = item.code;
				code = code+" "+bits;
			}
			return "<INSTRUCTION nom=\""+nom+"\" code=\""+code.TrimStart(' ')+"\" />";
		}

		public override string ToAsm()
		{
			string retour = nom;
			string separateur = " ";
			foreach(CodeurOperande oper in LISTE_OPERANDE)
			{
				string[] chemin = (oper.parametre+"").Split('.');
				string texte = oper.valeur != null ? oper.valeur : "%"+chemin[chemin.Length-1].TrimStart('%');
				if (oper.mode_adressage == "immediat")
					texte = "$"+texte;
				if (oper.mode_adressage == "indirect")
					texte = "("+texte+")";
				retour = retour+separateur+texte;
				separateur = ", ";
			}
			return retour;
		}

		/// <summary>
		/// Le profil : nom[groupe de suffixes] puis (mode paramètre) de chaque opérande.
		/// </summary>
		public override string ToString()
		{
			string retour = nom;
			if (param_nom != null)
				retour = retour+"["+param_nom+"]";
			foreach(CodeurOperande oper in LISTE_OPERANDE)
				retour = retour+" ("+oper.mode_adressage+" "+oper.parametre+")";
			return retour;
		}
	}
}
