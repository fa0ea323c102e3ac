/*
 * Reads the coding XML file into public lists that the CodeurAsm elements later search while
 * producing OXML. TYPE elements become CodeurType, PARAM elements with their ITEM children become
 * CodeurParam, and INSTRUCTION elements with their OPERANDE children become profile CodeurInst
 * objects whose operands carry no value. The lists only fill through LoadConfig, and a second call
 * appends to them.
 */
using System.Collections;
using System.IO;
using System.Xml;

namespace Ocarina.Codage
{
	/// <summary>
	/// Lit le fichier de codage (CXML) : la dll de codage des types, les types, les groupes de
	/// paramètres et les profils des instructions.
	/// </summary>
	public class ParserCXML
	{
		// chemin de la dll, pris depuis le dossier du fichier de codage
		public string filescript;
		public ArrayList Types = new ArrayList();
		public ArrayList Parametres = new ArrayList();
		public ArrayList Instructions = new ArrayList();

		public void LoadConfig(string fichier)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fichier);
			XmlElement racine = document.DocumentElement;
			// The dll path is taken relative to the coding file's folder, not the working
			// directory; an absolute script attribute replaces it, as Path.Combine does with a
			// rooted second path.
			filescript = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fichier)), racine.GetAttribute("script"));
			bool adress = false;

			// GetElementsByTagName matches at any depth, so TYPE elements nested anywhere under
			// the root are read too.
			foreach(XmlElement element in racine.GetElementsByTagName("TYPE"))
			{
				CodeurType type = new CodeurType();
				type.nom = element.GetAttribute("nom");
				type.script = element.GetAttribute("script");
				Types.Add(type);
				adress = adress || type.nom == "adress";
			}
			foreach(XmlElement element in racine.GetElementsByTagName("PARAM"))
			{
				CodeurParam param = new CodeurParam();
				param.nomglobal = element.GetAttribute("nom");
				foreach(XmlElement e in element.GetElementsByTagName("ITEM"))
				{
					CodeurItem item = new CodeurItem();
					item.nom = e.GetAttribute("nom");
					item.code = e.GetAttribute("code");
					param.LISTE_ITEM.Add(item);
				}
				Parametres.Add(param);
			}
			foreach(XmlElement element in racine.GetElementsByTagName("INSTRUCTION"))
			{
				CodeurInst inst = new CodeurInst();
				inst.nom = element.GetAttribute("nom");
				if (element.HasAttribute("param"))
					inst.param_nom = element.GetAttribute("param");
				// Empty entries are dropped, so runs of spaces in codage leave no empty pieces;
				// "0001 $1" gives two pieces.
				inst.LISTE_CODAGE.AddRange(element.GetAttribute("codage").Split(new char[] {' '}, System.StringSplitOptions.RemoveEmptyEntries));
				foreach(XmlElement e in element.GetElementsByTagName("OPERANDE"))
				{
					CodeurOperande oper = new CodeurOperande();
					oper.mode_adressage = e.GetAttribute("mode");
					oper.parametre = e.GetAttribute("param");
					inst.LISTE_OPERANDE.Add(oper);
				}
				Instructions.Add(inst);
			}
			// The check comes after everything is loaded, so the lists are already filled when
			// ExceptionCXML is thrown.
			if (!adress)
				throw new ExceptionCXML();
		}
	}
}
