/*
 * Assembles a source file into an XML-style listing. The command line names a source, a
 * destination and a coding configuration, and the configuration in turn names a DLL whose first
 * type supplies the value coder. Lexing builds its instruction, register and type patterns from
 * the loaded configuration, so the configuration must load first. Parsing is a chain of mutually
 * recursive state methods sharing static fields: the token list and its read index, the label,
 * variable, instruction and operand under construction, and the data, text and label lists they
 * fill. Each finished instruction is expanded into candidates, one per combination of types that
 * can code its numeric operands, and matched against the configuration's profiles. Lexical or
 * syntax errors stop all output.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Threading;
using Lexer;
using Ocarina;
using Ocarina.Codage;
using Ocarina.Plugin;
using Ocarina.Zelda.Structure;



namespace Ocarina.Zelda
{
public class Zelda
{
	/// <summary>
	/// Paths in command-line order: source, destination, coding configuration; with a single
	/// non-help argument only the source is set, and opening the destination then fails in Main
	/// with its message.
	/// </summary>
	static string[] fichier=new string[3];
	
	static StreamReader source=null;
	static StreamWriter destination=null;
	/// <summary>
	/// Loaded configuration: instruction, parameter-group and type lists read by the regex
	/// builders, the profile search and the value checks, plus the path of the coding DLL.
	/// </summary>
	static ParserCXML P_CXML = new ParserCXML();
	/// <summary>
	/// Created from the DLL; GiveMeCode throws BadArgument when a value does not fit a type script,
	/// which both rejects data values and lists the types an operand may take.
	/// </summary>
	static ScriptCoder Script=null;

	/// <summary>
	/// TokenInfo entries holding kind, text and line number; every source line, including one cut
	/// short by a lexical error, ends with a Tfinligne entry.
	/// </summary>
	static ArrayList Tokens = new ArrayList(50);
	/// <summary>
	/// Each state reads Tokens[IndexToken] and then increments, so inside a state
	/// Tokens[IndexToken-1] is the token just consumed, which the error recovery relies on.
	/// </summary>
	static int IndexToken = 0;

	// Objets de rappel pour definir les caracteristiques instructions etiquettes et variables
	static CodeurVariable variable = new CodeurVariable();
	/// <summary>
	/// Objects under construction, shared by the states; a new one is created whenever a new item
	/// starts, so later states only fill in the most recent one.
	/// </summary>
	static CodeurInst instruction = new CodeurInst();
	static CodeurOperande operande = new CodeurOperande();
	static CodeurEtiquette etiquette = null;
	
	
	
	/// <summary>
	/// Labels, variables and comments of .data in source order, each written by ToOXML into the
	/// DATA section.
	/// </summary>
	static ArrayList datas = new ArrayList();
	/// <summary>
	/// Labels, matched instructions and comments of .text in source order, written into the TEXT
	/// section.
	/// </summary>
	static ArrayList instructions = new ArrayList();
	/// <summary>
	/// Every label of both sections, kept with its trailing colon; the duplicate check searches it,
	/// so a name can be declared only once across .data and .text.
	/// </summary>
	static ArrayList etiquettes = new ArrayList();

	/// <summary>
	/// Any nonzero count suppresses the output file content.
	/// </summary>
	static int erreursyntax=0;

	static public void Main(string[] args)
	{
	
		// ParseArgument returns false after printing help, so nothing is opened then.
		if (ParseArgument(args))
		{
			// ouverture du fichier
			try
			{
				source = new StreamReader(fichier[0]);
			}
			catch (Exception)
			{
				Console.WriteLine("Impossible d'ouvrir le fichier "+fichier[0]);
				return;
			}
			// ouverture du fichier
			try
			{
				destination = new StreamWriter(fichier[1]);
			}
			catch (Exception)
			{
				Console.WriteLine("Impossible d'ouvrir le fichier "+fichier[1]);
				return;
			}

		
			try
			{
				// Must run before Lexer, because ExpReg_Inst, ExpReg_Param and ExpReg_Type read
				// the lists loaded here.
				P_CXML.LoadConfig(fichier[2]);
				
				try
				{
					// A failure to load the DLL, create its first type or cast it to ScriptCoder
					// ends the run with the same message.
					Assembly assembly = Assembly.LoadFrom(P_CXML.filescript);
					Type[] types = assembly.GetTypes();
					Script = (ScriptCoder)Activator.CreateInstance(types[0]);
				}
				catch(Exception)
				{
					Console.WriteLine("La dll de codage des types("+P_CXML.filescript+") n'est pas valide");
					return;
				}
			
			}
			catch(ExceptionCXML)
			{
				Console.WriteLine("Erreur Codage : Votre fichier de codage n'a pas défini le type adress");
				return;
			}
			catch(Exception e)
			{
				// impossible d'ouvrir le fichier
				Console.WriteLine("Impossible d'ouvrir le fichier "+fichier[2]+e.Message);
				return;
			}
			// Lexer prints its own errors and returns false, in which case nothing is written.
			if(Lexer())
			{
				// The parser states call each other recursively and never return on their own.
				// Parsing ends when Tokens[IndexToken] runs past the end of the list and throws.
				// This catch is the normal exit; any other exception is a fault and is not caught.
				// Output is written only when no syntax error was counted. The recursion takes a
				// stack frame per token, so the parser runs on a thread with a large stack.
				try
				{
					// fin carries out whatever ended the parser thread; ExceptionDispatchInfo
					// rethrows it here with its original stack trace so its type can be tested.
					// The stack size is 1024*1024*1024 = 1,073,741,824 bytes.
					Exception fin = null;
					Thread analyse = new Thread(delegate() { try { Parser(); } catch(Exception e) { fin = e; } }, 1024*1024*1024);
					analyse.Start();
					analyse.Join();
					ExceptionDispatchInfo.Throw(fin);
				}
				catch(ArgumentOutOfRangeException)
				{
					if (erreursyntax!=0)
					{
						Console.WriteLine(erreursyntax.ToString()+" erreur(s); la compilation à échoué.");
						return;
					}
				}
				// An empty source gives no tokens, so Parser's first read throws at once and a
				// root with empty DATA and TEXT sections is written.
				destination.WriteLine("<ROOTOXML >");
				destination.WriteLine("\t<DATA >");
				

				foreach(CodeurAsm asm in datas)
				{
					destination.WriteLine("\t\t"+asm.ToOXML(etiquettes,P_CXML,Script));
				}				

				destination.WriteLine("\t</DATA >");
				
				destination.WriteLine("\t<TEXT >");
				
				foreach(CodeurAsm asm in instructions)
				{
					destination.WriteLine("\t\t"+asm.ToOXML(etiquettes,P_CXML,Script));
				}
				
				
				destination.WriteLine("\t</TEXT >");
				destination.WriteLine("</ROOTOXML >");
				destination.Close();
			}
			else
			{
				// erreur du lexer
				return;
			}
		}
	}

	/// <summary>
	/// Console listing of a section: each entry's assembly form beside its ToString form.
	/// </summary>
	static void PrintSection(ArrayList section)
	{
		for(int i=0;i<section.Count;i++)
		{
			CodeurAsm asm=(CodeurAsm)section[i];
			Console.WriteLine(asm.ToAsm()+"\t | \t"+asm.ToString());
		}
	}

	//____________________________________________________[ 1 : ANALYSE LEXICALE ]
	static bool Lexer()
	{
		// expression reguliere
		string r_instruction= ExpReg_Inst();
		// The instruction, register and type patterns come from the configuration, each an
		// alternation sorted longest first; MiniLexer receives the Token type with all patterns in
		// the order listed below.
		string r_param=ExpReg_Param();
		string r_type=ExpReg_Type();
		// Expression reguliere des token
		const string r_commentaire="#(\\w|\\s|\\W)*";
		// The label pattern is this identifier plus a colon, so a label token keeps the colon in
		// its text.
		const string r_ident="[a-zA-Z]([a-zA-Z0-9]|_)*";
		const string r_entier_dec="[0-9]+|(\\+|-)[0-9]+";
		const string r_entier_hex="0x[0-9a-fA-F]+";
		const string r_entier_bin="0b[0-1]+";
		const string r_flottant_dec="[0-9]+\\.[0-9]+";
		//fin des exprs
		// Expression reguliere de l'analyse lexicale
		MiniLexer lexer = new MiniLexer(typeof(Token),
		r_instruction,
		r_param,
		r_type,
		r_commentaire,
		r_ident,
		r_entier_dec,
		r_entier_hex,
		r_entier_bin,
		r_flottant_dec,
		"[a-zA-Z]([a-zA-Z0-9]|_)*:",
		"\\(",
		"\\)",
		"\\$",
		",",
		"(\\s|\\t)+",
		"\\n",
		"\\.data",
		"\\.text",
		"\\.global|\\.extern");

		int numligne=0;
		int erreurslexicales=0;
		
		// ReadLine drops line terminators, so the end-of-line tokens the parser depends on are
		// added by hand.
		lexer.Text=source.ReadLine();

		for(; lexer.Text != null ; lexer.Text=source.ReadLine())
		{
			while (lexer.Text != null && !lexer.Eof)
			{
				if (lexer.NextToken()!= null)
					Tokens.Add(new TokenInfo((Token)lexer.Token,lexer.TokenString,numligne));
				else
				{
					Console.WriteLine("Erreur lexical Ligne : "+numligne.ToString());
					Console.WriteLine(lexer.Text);
					erreurslexicales++;
					// The rest of a bad line is dropped by loading the next line into the lexer;
					// the inner loop then goes on with that new line, after an end-of-line token
					// closes the bad one.
					lexer.Text=source.ReadLine();
					Tokens.Add(new TokenInfo(Token.Tfinligne,"\n",numligne));
					numligne++;
				}
				
			}
			
			// One end-of-line token per finished line, which is how every state detects the end of
			// a statement.
			Tokens.Add(new TokenInfo(Token.Tfinligne,"\n",numligne));
			numligne++;				
		}
		if (erreurslexicales==0)
			return true;
		else
		{
			Console.WriteLine("Il y a "+erreurslexicales.ToString()+" erreur(s) lexical.");
			return false;
		}
		
	}
	static void PrintLexeme()
	{
		foreach(TokenInfo t in Tokens)
			Console.Write(t.ToString());
	}
	
	//____________________________________________________[ 2 : ANALYSE SYNTAXIQUE ]
	static void Parser()
	{

		// Start state: blanks are skipped until .data or .text, so a file may open with either
		// section; anything else counts an error and restarts here on the next line.
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
			case Token.Tfinligne:
				Parser();
				break;
				
			case Token.Tdata:
				ParserData();
				break;
				
			case Token.Ttext:
				ParserText();
				break;
				
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"Le fichier doit au moins avoir une section .text .");
				ParserErrorBase();
				break;
			
		}
	}

	/// <summary>
	/// After .data only spaces may precede the end of line; declarations begin on the following
	/// lines.
	/// </summary>
	static void ParserData()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
				ParserData();
				break;
			case Token.Tfinligne:
				Parser_etat1();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\tfin de ligne attendue.");				
				ParserError();
				break;
			
		}

	}
	/*
	 * Etat 1 : le (\n) ou un ( ) ont déjà été lu
	 * l'état 1 est l'état qui gère les variables
	 * Cet état permet la declaration d'une variable ou un ( ) ou une fin de ligne
	 */
	static void Parser_etat1()
	{
		// A .text token switches sections for good, since the text states have no .data case.
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
			case Token.Tfinligne:
				Parser_etat1();
				break;
			case Token.Tetiquette :
				etiquette = new CodeurEtiquette();
				etiquette.nom=info.chaine;
				Parser_etiquette_data();
				break;
			case Token.Tcommentaire:
				CodeurComment comment = new CodeurComment();
				comment.text=info.chaine;
				datas.Add(comment);
				Parser_etat1();
				break;
			case Token.Ttext:
				// changement de section
				ParserText();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"Une etiquette est attendue.(nom de la variable)");				
				ParserError();
				break;
			
		}
	}
	//Etat 2 : le (\n) ou un ( ) ont déjà été lus
	//L'état 2 gère la declaration d'une variable
	//doit être uniquement declenchée à la sortie d'un espace
	static void Parser_etiquette_data()
	{
		// The whitespace pattern matches a whole run, so any spacing between label and type is one
		// token.
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
				Parser_etat3();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				// The message shows the type pattern itself, escaped dots included.
				Console.WriteLine("\t"+"Le type de la variable est attendue.Les types possibles sont "+ExpReg_Type());
				ParserError();
				break;
		}
	}
	/// <summary>
	/// After the type, one space must precede the value; this error path prints no message but
	/// still counts.
	/// </summary>
	static void Parser_etat2()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
				Parser_etat5();
				break;
			default :
				ParserError();
				break;
		}
	}
	static void Parser_etat3()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Ttype:
				// The label "buf:" gives variable name "buf"; the type keeps its leading dot, e.g.
				// ".word", which Parser_etat5 compares with "." plus each type name.
				variable = new CodeurVariable();
				// on enleve le ':' à la fin
				variable.nom = etiquette.nom.Substring(0,etiquette.nom.Length-1);
				variable.type=info.chaine;
				Parser_etat2();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"Un identificateur de type est attendu.Les types possibles sont "+ExpReg_Type());
				ParserError();
				break;
		}
	}
	static void Parser_etat4()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace: //ignored
				Parser_etat5();
				break;
			default :
				ParserError();
				break;
		}
	}
	static void Parser_etat5()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tentier_dec : // valeur numerique
			case Token.Tentier_hex :
			case Token.Tentier_bin :
			case Token.Tflottant_dec :
				// la valeur doit pouvoir être codée par le type de la variable
				string refus = null;
				try
				{
					// Only types whose dotted name equals the variable's type run their script on
					// the value; when none match, the value is accepted unchecked.
					foreach(CodeurType obj in P_CXML.Types)
						if ("."+obj.nom == variable.type)
							Script.GiveMeCode(obj.script,info.chaine,info.chaine);
				}
				catch(BadArgument e)
				{
					refus = e.Message;
				}
				// ParserError goes on parsing by recursion and unwinds only through the
				// end-of-tokens exception, so the label check below runs only for an accepted
				// value.
				if (refus != null)
				{
					Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
					Console.WriteLine("\t"+refus);
					ParserError();
				}
				// test si l'étiquette existe déjà
				if (ChercherEtiquette(etiquette.nom)==null)
				{
					// The label sits right before its variable in datas, so DATA lists the label
					// and then the value.
					etiquettes.Add(etiquette);
					datas.Add(etiquette);
					variable.valeur = info.chaine;
					datas.Add(variable);
					Parser_protection();
				}
				else
				{
					Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
					Console.WriteLine("\t"+"L'etiquette "+etiquette.nom+"existe déjà.");
					ParserError();
				}
				Parser_etat6();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"Une valeur est attendue .");				
				ParserError();
				break;
		}
		
	}
	/// <summary>
	/// After the value, spaces may be followed by .global or .extern, kept on the variable, or by
	/// end of line; the directive's own end of line is then skipped by Parser_etat1.
	/// </summary>
	public static void Parser_protection()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace :
				Parser_protection();
				break;
			case Token.Tglobext :
				variable.protection = info.chaine;
				Parser_etat1();
				break;
			case Token.Tfinligne:
				Parser_etat1();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne attendue ou une des directives suivante .global, .extern .");				
				ParserError();
				break;
		}
		
	}
	/// <summary>
	/// Only spaces may follow a declaration before the end of line.
	/// </summary>
	static void Parser_etat6()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
				Parser_etat6();
				break;
			case Token.Tfinligne:
				Parser_etat1();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne attendu.");				
				ParserError();
				break;
		}
	}

	/// <summary>
	/// Same rule as ParserData: nothing but spaces after .text on its line.
	/// </summary>
	static void ParserText()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace:
				ParserText();
				break;
			case Token.Tfinligne:
				Parser_etat7();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne attendue.");				
				ParserError();
				break;
		}
	
	}

	/*
	 * Etat 7 est l'état de commencement des instructions
	 * le (\n) ou ( ) ont déjà été lus.
	 * l'état 7 gère : une etiquette ou le debut d'une instruction ou fin de ligne
	 */
	static void Parser_etat7()
	{
		// Text state at a line start or after blanks; operands, numbers or .data here are errors.
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		CodeurComment comment;
		switch(info.token)
		{
			case Token.Tinstruction :/* detection d'une instruction */
				instruction = new CodeurInst();
				instruction.nom = info.chaine;
				Parser_etat9();
				break;
			case Token.Tcommentaire:
				comment = new CodeurComment();
				comment.text=info.chaine;
				instructions.Add(comment);
				Parser_etat7();
				break;
			case Token.Tespace :
				Parser_etat7();
				break;

			case Token.Tetiquette :
				etiquette = new CodeurEtiquette();
				etiquette.nom=info.chaine;
				Parser_etiquette_text();
				break;
			case Token.Tfinligne :
				Parser_etat7();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"Declaration d'etiquette ou début d'instruction attendu");								
				ParserErrorText();
				break;
		}
	}
	/// <summary>
	/// A text label must stand alone on its line; only at its end of line is it checked for
	/// duplicates and recorded.
	/// </summary>
	static void Parser_etiquette_text()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tespace :
				Parser_etiquette_text();
				break;
			case Token.Tfinligne :
				// test si l'étiquette existe déjà
				if (ChercherEtiquette(etiquette.nom)==null)
				{
					etiquettes.Add(etiquette);
					instructions.Add(etiquette);
					Parser_etat7();
				}
				else
				{
					Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
					Console.WriteLine("\t"+"L'etiquette "+etiquette.nom+"existe déjà.");
					ParserErrorText();
				}
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne attendue.");
				ParserErrorText();
				break;
		}
	}
	/// <summary>
	/// Right after the mnemonic, a space leads to operands and an end of line checks an
	/// operand-free form.
	/// </summary>
	static void Parser_etat9()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		CodeurInst inst1;
		switch(info.token)
		{

			case Token.Tespace:
				Parser_etat10();
				break;
			case Token.Tfinligne :
				// verif du modele d'instruction
				inst1 = VerifieModele(instruction);
				if (inst1!=null)
				{
					instructions.Add(inst1);
					Parser_etat7();
				}
				else
				{
					Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
					Console.WriteLine("\t"+"Les profils possibles pour "+instruction.nom+" sont :");
					foreach(CodeurInst i in ChercherProfils(instruction.nom))
						Console.WriteLine("\t\t"+i.ToString());					
					ParserErrorText();
				}
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne attendue.");				
				ParserErrorText();
				break;
		}
	}
	/// <summary>
	/// Also entered after a comma, so "op a," followed by end of line is checked with the operands
	/// read so far. A bare identifier is a direct address, "$" starts an immediate, "(" an indirect
	/// operand, and a register item is register direct.
	/// </summary>
	static void Parser_etat10()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		CodeurInst inst1;
		switch(info.token)
		{
			case Token.Tident:
				operande = new CodeurOperande();
				operande.mode_adressage="direct";
				operande.parametre = "adress";
				operande.valeur=info.chaine;
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_separator();
				break;
			case Token.Tdollar:
				operande = new CodeurOperande();
				operande.mode_adressage="immediat";
				Parser_etat11();
				break;
			case Token.Tentier_dec:
			case Token.Tentier_hex:
			case Token.Tentier_bin:
			case Token.Tflottant_dec:
				operande = new CodeurOperande();
				operande.mode_adressage="direct";
				// Every type is tried and each whose script codes the value is listed; a value
				// accepted by two types later yields two candidate instructions.
				foreach(CodeurType obj in P_CXML.Types)
				{
					try
					{
						Script.GiveMeCode(obj.script,info.chaine,info.chaine);
						operande.typepossible.Add(obj.nom);
					}
					catch(BadArgument)
					{}
				}
				operande.valeur = info.chaine;
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_separator();
				break;
			case Token.Touvrante:
				operande = new CodeurOperande();
				operande.mode_adressage="indirect";
				Parser_etat12();
				break;
			case Token.Tparam:
				operande = new CodeurOperande();
				operande.mode_adressage="registre direct";
				operande.parametre = info.chaine;
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_separator();
				break;
			case Token.Tfinligne:
				inst1 = VerifieModele(instruction);
				if (inst1!=null)
				{
					instructions.Add(inst1);
					Parser_etat7();
				}
				else
				{
					Console.WriteLine("Erreur smantique Ligne : "+info.numligne.ToString());
					Console.WriteLine("\t"+"Les profils possibles pour "+instruction.nom+" sont :");
					foreach(CodeurInst i in ChercherProfils(instruction.nom))
						Console.WriteLine("\t\t"+i.ToString());					
					ParserErrorText();
				}
				break;
			case Token.Tespace:
				Parser_etat10();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne attendue ou oprande attendue.");
				ParserErrorText();
				break;
		}
	}
	/// <summary>
	/// After "$", a number becomes an immediate with type options, an identifier the immediate
	/// address of that name.
	/// </summary>
	static void Parser_etat11()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;

		switch(info.token)
		{
			case Token.Tentier_dec	 : // valeur numerique
			case Token.Tentier_hex	 :
			case Token.Tentier_bin	 :
			case Token.Tflottant_dec :
				foreach(CodeurType obj in P_CXML.Types)
				{
					try
					{
						Script.GiveMeCode(obj.script,info.chaine,info.chaine);
						operande.typepossible.Add(obj.nom);
					}
					catch(BadArgument)
					{}
				}
				operande.valeur = info.chaine;
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_separator();
				break;
			case Token.Tident :
				operande.parametre = "adress";
				operande.valeur = info.chaine ;
				operande.mode_adressage = "immediat";
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_separator();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"valeur numérique attendue.");
				ParserErrorText();
				break;
		}
	}
	/*
	$buff(#1)
	0x1(#2)
	0b10(#3)
	reg(#4)
	(#5)
	)(#6)
	*/
	static void Parser_etat12()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tentier_dec : // valeur numerique
			case Token.Tentier_hex :
			case Token.Tentier_bin :
				foreach(CodeurType obj in P_CXML.Types)
				{
					try
					{
						Script.GiveMeCode(obj.script,info.chaine,info.chaine);
						operande.typepossible.Add(obj.nom);
					}
					catch(BadArgument)
					{}
				}
				// ListeInstructions replaces parametre with each listed type, so "adress" survives
				// only when no type accepts the number. Floating values are not accepted inside
				// parentheses.
				operande.valeur = info.chaine;
				operande.mode_adressage="indirect";
				operande.parametre = "adress";
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_etat13();
				break;
			case Token.Tparam:
				operande.parametre = info.chaine;
				operande.mode_adressage = "indirect";
				instruction.LISTE_OPERANDE.Add(operande);
				Parser_etat13();
				break;
			case Token.Tespace:
				Parser_etat12();
				break;

			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"valeur numérique attendue ou registre attendu.");
				ParserErrorText();
				break;
		}
	}
	static void Parser_etat13()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		switch(info.token)
		{
			case Token.Tfermante:
				Parser_separator();
				break;
			case Token.Tespace:
				Parser_etat13();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+") attendue.");
				ParserErrorText();
				break;
		}
	}

	/// <summary>
	/// After an operand, a comma reads another one and an end of line checks the whole instruction
	/// against the profiles.
	/// </summary>
	static void Parser_separator()
	{
		TokenInfo info = (TokenInfo)Tokens[IndexToken];
		IndexToken++;
		CodeurInst inst1;
		switch(info.token)
		{
			case Token.Tespace:
				Parser_separator();
				break;
			case Token.Tfinligne:
				inst1 = VerifieModele(instruction);
				if (inst1!=null)
				{
					instructions.Add(inst1);
					Parser_etat7();
				}
				else
				{
					Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
					Console.WriteLine("\t"+"Les profils possibles pour "+instruction.nom+" sont :");
					foreach(CodeurInst i in ChercherProfils(instruction.nom))
						Console.WriteLine("\t\t"+i.ToString());					
					ParserErrorText();
				}
				break;
			case Token.Tvirgule:
				Parser_etat10();
				break;
			default :
				Console.WriteLine("Erreur syntaxique Ligne : "+info.numligne.ToString());
				Console.WriteLine("\t"+"fin de ligne ou virgule attendue.");
				ParserErrorText();
				break;
		}
	}

	/* fonction de recuperation d'erreurs pour la section .data */
	static void ParserError()
	{
		// Skips until the token just consumed is an end of line, so parsing resumes at the next
		// line; when the failing token was that end of line nothing is skipped. Running past the
		// last token here ends the parse the usual way.
		erreursyntax++;
		while(((TokenInfo)Tokens[IndexToken-1]).token!=Token.Tfinligne)
		{
			IndexToken++;
		}
		Parser_etat1();
	}

	
	/* fonction de recuperation d'erreurs pour instruction ne contenant pas d'opérandes */
	static void ParserErrorBase()
	{
		// Same skipping, resuming in the start state.
		erreursyntax++;
		while(((TokenInfo)Tokens[IndexToken-1]).token!=Token.Tfinligne)
		{
			IndexToken++;
		}
		Parser();

	}
	/* fonction de recuperation d'erreurs pour les instructions */
	static void ParserErrorText()
	{
		// Same skipping, resuming in the text state.
		erreursyntax++;
		while(((TokenInfo)Tokens[IndexToken-1]).token!=Token.Tfinligne)
		{
			IndexToken++;
		}
		Parser_etat7();				
	}

	/// <summary>
	/// Names compare with the colon they were declared with; the first match or null is returned.
	/// </summary>
	static CodeurEtiquette ChercherEtiquette(string nom)
	{
		foreach(CodeurEtiquette etiquette in etiquettes)
		{
			if (etiquette.nom==nom)
			{
				return etiquette;
			}
		}
		return null;
	}
	static CodeurVariable ChercherVariable(string nom)
	{
		foreach(CodeurVariable variable in datas)
		{
			if (variable.nom==nom)
			{
				return variable;
			}
		}
		return null;
	}
	/// <summary>
	/// A profile with a parameter group matches its name plus any one item of that group, e.g.
	/// "mov" with items "b" and "w" matches "movb" and "movw"; one without a group must match
	/// exactly. Matches are returned in configuration order.
	/// </summary>
	static ArrayList ChercherProfils(string nom)
	{
		ArrayList retour = new ArrayList();

		foreach(CodeurInst inst in P_CXML.Instructions)
		{
			if (inst.param_nom != null)
			{
				foreach(CodeurParam param in P_CXML.Parametres)
				{
					if (param.nomglobal == inst.param_nom)
					{
						foreach(CodeurItem item in param.LISTE_ITEM)
						{
							if (inst.nom + item.nom == nom)
							{
								retour.Add(inst);
							}
						}
					}
				}	
				
			}
			else
			{

				if (inst.nom == nom)
				{
					retour.Add(inst);
				}
			}
		}
		return retour;
	}
	/// <summary>
	/// sbase is a profile parameter, item a name from ListeItem. A two-part base such as "reg.eax"
	/// matches only "%eax" and is returned as is; otherwise the group named by the first part is
	/// searched, so base "reg" and item "%eax" give "%reg.eax" when "eax" is in "reg". Null means
	/// no match.
	/// </summary>
	static string Chemincomplet(string sbase, string item)
	{
		if (sbase.Split('.').Length==2)
		{
			if (item == "%"+sbase.Split('.')[1])
			{
				return sbase;
			}
			else
			{
				return null;
			}
		}
		else
		{
			foreach(CodeurParam param in P_CXML.Parametres)
			{
				if (param.nomglobal==sbase.Split('.')[0])
				{
					foreach(CodeurItem i in param.LISTE_ITEM)
					{
						if ("%"+i.nom == item)
						{
							return "%"+sbase+"."+i.nom;
						}
					}
				}
			}
	
			
			return null;
		}
	
	}
	static CodeurInst VerifieModele(CodeurInst inst2)
	{
	
		
		// ListeInstructions removes operands from inst2 and may leave it changed, so inst2 is not
		// reused afterwards; candidates are tried in order against each profile and the first full
		// match wins.
		ArrayList profils = ChercherProfils(inst2.nom);
		ArrayList elements = ListeInstructions(inst2);
		bool OK=false;
		
		foreach(CodeurInst candidat in elements)
		{
			foreach(CodeurInst modele in profils)
			{
				// Each profile is tried on its own copy, so a failed profile leaves no rewrite.
				CodeurInst inst1 = candidat.GetCopy();
				if (inst1.LISTE_OPERANDE.Count == modele.LISTE_OPERANDE.Count)
				{
					// With no operands on either side the profile matches at once.
					OK = false;
					if (inst1.LISTE_OPERANDE.Count == 0) OK = true;
					for(int i=0; i<inst1.LISTE_OPERANDE.Count;i++)
					{
						OK = false;
						if(((CodeurOperande)modele.LISTE_OPERANDE[i]).mode_adressage == ((CodeurOperande)inst1.LISTE_OPERANDE[i]).mode_adressage)
						{
							// A direct match keeps the candidate's parameter; a match through
							// Chemincomplet rewrites it to the profile's full form.
							foreach(string item in ListeItem(((CodeurOperande)inst1.LISTE_OPERANDE[i]).parametre))
							{
								if (((CodeurOperande)modele.LISTE_OPERANDE[i]).parametre == item)
								{
									OK = true;
								}
								else
								{
									if (Chemincomplet(((CodeurOperande)modele.LISTE_OPERANDE[i]).parametre, item) != null)
									{
										((CodeurOperande)inst1.LISTE_OPERANDE[i]).parametre = Chemincomplet(((CodeurOperande)modele.LISTE_OPERANDE[i]).parametre, item);
										OK = true;
									}
								}
							}
						}
						// OK is reset per operand, so it stays true only if every operand matched.
						if (!OK) break;
					}
					if (OK)
					{
						// The matched candidate takes the profile's coding list and is what the
						// text section records.
						inst1.LISTE_CODAGE=modele.LISTE_CODAGE;
						return inst1;
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// An operand without type options is returned alone; otherwise one operand per option, copying
	/// mode and value and putting the type name in parametre.
	/// </summary>
	static ArrayList ListeOperandes(CodeurOperande oper)
	{
		ArrayList liste = new ArrayList();
		
		if (oper.typepossible.Count == 0)
		{
			liste.Add(oper);
		}
		else
		{
			foreach(string s in oper.typepossible)
			{
				CodeurOperande oper2 = new CodeurOperande();
				oper2.mode_adressage = oper.mode_adressage;
				oper2.valeur = oper.valeur;
				oper2.parametre = s;
				liste.Add(oper2);
			}
		}
		return liste;
	}

	/// <summary>
	/// Builds the cross product of type options by recursion on the first operand: two numeric
	/// operands each accepted by two types give four candidates, ordered by the first operand's
	/// type, then the second's. With no options anywhere the list holds the instruction passed in,
	/// its operands reinserted in their original order.
	/// </summary>
	static ArrayList ListeInstructions(CodeurInst inst)
	{
		ArrayList liste = new ArrayList();

		if (inst.LISTE_OPERANDE.Count == 0)
		{
			liste.Add(inst);
			return liste;
		}
		else
		{
			CodeurOperande oper = (CodeurOperande)inst.LISTE_OPERANDE[0];
			inst.LISTE_OPERANDE.RemoveAt(0);

			ArrayList retour = ListeInstructions(inst);
			if (oper.typepossible.Count == 0)
			{
				
				foreach(CodeurInst inst2 in retour)
				{
					inst2.LISTE_OPERANDE.Insert(0,oper);
				}
				return retour;
			}
			else
			{

				foreach(string s in oper.typepossible)
				{

					CodeurOperande oper2 = oper.GetCopy();
					oper2.parametre = s;
					foreach(CodeurInst inst2 in retour )
					{

						CodeurInst inst3 = inst2.GetCopy();
						inst3.LISTE_OPERANDE.Insert(0,oper2);
						liste.Add(inst3);
					}
				}
				return liste;
			}
		}
	}
	
	static ArrayList ListeItem(string nom)
	{
		ArrayList liste = new ArrayList();
		// Only the last dot segment is kept, e.g. "x.reg" gives "reg". A known group expands to
		// "reg.<item>" for each of its items. An unknown name is returned alone, so literal
		// parameters such as "adress" still compare directly. A number that no type can code has
		// no name and matches nothing.
		if (nom == null) return liste;
		nom = nom.Split('.')[nom.Split('.').Length-1];
		foreach(CodeurParam param in P_CXML.Parametres)
		{
			if (param.nomglobal == nom)
			{
				foreach(CodeurItem item in param.LISTE_ITEM)
				{
					liste.Add(nom+"."+item.nom);
				}
				return liste;
			}
		}
		liste.Add(nom);
		return liste;
	}

	static void ShowHelp()
	{
		Console.WriteLine("zelda [-h] fichier_source fichier_destination fichier_codage");
		Console.WriteLine("\t -h : show  help");
	}

	/// <summary>
	/// Only one or three arguments pass; "-h" anywhere prints help and returns false, and other
	/// arguments fill fichier in order.
	/// </summary>
	static bool ParseArgument(string[] args)
	{
		bool retour=true;
		int i=0;
		try
		{
			if (args.Length==1 || args.Length==3)
			{
				foreach(string arg in args)
				{
					switch(arg)
					{
						case "-h":
								ShowHelp();
								retour=false;
							break;
						default:
								fichier[i]=arg;
								i++;
							break;					
					}
				}
				
			}
			else
			{
				ShowHelp();
				retour=false;
			}
		}
		catch(Exception )
		{
			ShowHelp();
			retour=false;
		}
		return retour;
	}//end ParseArgument
	/*
	 * _____________________________ Expressions regulieres _____________________
	 */
	//Expressions régulieres : instruction,parametre et type
	static string ExpReg_Inst()
	{
		// Mnemonics with a parameter group expand to name plus each item of that group.
		string retour="";
		//E i( Ex_ $ E i ).#
		foreach(CodeurInst inst in P_CXML.Instructions)
		{
		    if (inst.param_nom != null)
		    {
				foreach(CodeurParam param in P_CXML.Parametres)
					if (param.nomglobal==inst.param_nom)
						foreach(CodeurItem item in param.LISTE_ITEM)
					    	retour=retour+inst.nom+item.nom+"|";
		    }
			else
		    	retour=retour+inst.nom+"|";
		}
		//on supprime le dernier pipe
		retour = retour.Substring(0,retour.Length-1);
		/*******************************************************************************/
		//on va maintenant trier les insructions par longueur > to <
		
		//on recupere toutes les instructions
		string[] tab = retour.Split('|');
		// Each pass prepends names of the current length, so the longest come first, e.g.
		// "mov|movb" becomes "movb|mov"; an alternation takes the first branch that matches, so
		// "movb" is not cut at "mov". The loop ends after a pass that finds nothing left.
		bool inclus=true;
		int taille=1;
		retour="";
		while(inclus)
		{
			inclus=false;
			for(int i=0;i<tab.Length;i++)
			{
				if (tab[i]!=null)
				{
					inclus=true;
	
					if (tab[i].Length == taille)
					{
						retour=tab[i]+"|"+retour;
						tab[i]=null;
					}
				}
			}
			taille++;
		}
		//fon supprime le dernier pipe
		retour = retour.Substring(0,retour.Length-1);
		
		return retour;
	}//end ExpReg_Inst
	
	/// <summary>
	/// Register patterns are "%" plus each item of every group, ordered longest first the same way.
	/// </summary>
	static string ExpReg_Param()
	{
		string retour="";
		//E Ex_ $ E i item1.#
		foreach(CodeurParam param in P_CXML.Parametres)
			foreach(CodeurItem item in param.LISTE_ITEM)
				retour=retour+"%"+item.nom+"|";
		//on supprime le dernier pipe
		retour = retour.Substring(0,retour.Length-1);
		/*******************************************************************************/
		//on va maintenant trier les insructions par longueur > to <
		
		//on recupere toutes les instructions
		string[] tab = retour.Split('|');
		bool inclus=true;
		int taille=1;
		retour="";
		while(inclus)
		{
			inclus=false;
			for(int i=0;i<tab.Length;i++)
			{
				if (tab[i]!=null)
				{
					inclus=true;
	
					if (tab[i].Length == taille)
					{
						retour=tab[i]+"|"+retour;
						tab[i]=null;
					}
				}
			}
			taille++;
		}
		//fon supprime le dernier pipe
		retour = retour.Substring(0,retour.Length-1);
		
		return retour;
	//on ne règle pas les pbs de voisinage tels que les operandes dont les noms sont identiques à des instruction ou des parametres
	}//end ExpReg_Param()
	/// <summary>
	/// Each type name gets an escaped dot in front; the backslash adds one to every length, which
	/// leaves the order unchanged.
	/// </summary>
	static string ExpReg_Type()
	{
		string retour="";
		//E et E \.  item.#
		foreach(CodeurType type in P_CXML.Types)
			retour=retour+"\\."+type.nom+"|";
		//on supprime le dernier pipe
		retour = retour.Substring(0,retour.Length-1);
		/*******************************************************************************/
		//on va maintenant trier les insructions par longueur > to <
		
		//on recupere toutes les instructions
		string[] tab = retour.Split('|');
		bool inclus=true;
		int taille=1;
		retour="";
		while(inclus)
		{
			inclus=false;
			for(int i=0;i<tab.Length;i++)
			{
				if (tab[i]!=null)
				{
					inclus=true;
	
					if (tab[i].Length == taille)
					{
						retour=tab[i]+"|"+retour;
						tab[i]=null;
					}
				}
			}
			taille++;
		}
		//fon supprime le dernier pipe
		retour = retour.Substring(0,retour.Length-1);
		
		return retour;
	}//end ExpReg_Type()

}
	
}
