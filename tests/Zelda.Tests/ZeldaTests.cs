/*
 * End-to-end tests run the assembler as a separate dotnet process on temporary source files with
 * the sample target's coding file, then check its console output and the OXML it wrote. Racine
 * finds the repository root, Lancer starts the process and requires exit code 0, and Assembler
 * writes a.asm into a fresh temporary folder and reads a.oxml back. Even failed compilations must
 * exit with 0 and leave an empty destination file. The last two tests call MiniLexer directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Lexer;
using Xunit;

namespace Ocarina.Tests
{
	public class ZeldaTests
	{
		static string Racine()
		{
			string dossier = AppContext.BaseDirectory;
			// Walks up from the test binaries' folder to the one holding Zelda.slnx; if none
			// exists, GetDirectoryName ends up returning null and Path.Combine throws.
			while (!File.Exists(Path.Combine(dossier, "Zelda.slnx")))
				dossier = Path.GetDirectoryName(dossier);
			return dossier;
		}

		/// <summary>
		/// Computed once, when the class is first used, and shared by every test.
		/// </summary>
		static readonly string Cible = Path.Combine(Racine(), "stubs", "cible", "cible.cxml");

		// Main keeps its state in static fields: one process per run, as a user would start it.
		static string Lancer(params string[] args)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet");
			// The assembly holding MiniLexer is passed to dotnet as the program to run;
			// ArgumentList quotes each argument, so paths with spaces stay whole.
			info.ArgumentList.Add(typeof(MiniLexer).Assembly.Location);
			foreach (string arg in args)
				info.ArgumentList.Add(arg);
			info.RedirectStandardOutput = true;
			info.StandardOutputEncoding = Encoding.UTF8;
			using (Process p = Process.Start(info))
			{
				// Output is read to the end before WaitForExit, so a child filling the redirected
				// pipe cannot block both sides.
				string sortie = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
				return sortie;
			}
		}

		// Assembles source with the sample target; oxml gets what was written to the destination.
		static string Assembler(string source, out string oxml, string cxml = null)
		{
			// A fresh folder per call keeps one run from reading another run's a.oxml.
			string dossier = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(dossier, "a.asm"), source);
			string sortie = Lancer(Path.Combine(dossier, "a.asm"), Path.Combine(dossier, "a.oxml"), cxml ?? Cible);
			oxml = File.ReadAllText(Path.Combine(dossier, "a.oxml"));
			return sortie;
		}

		[Fact]
		public void AssembleDataEtText()
		{
			// Compares the whole file: tab indentation, a newline after every line including the
			// last, and a label entry written before the VARIABLE entry for x.
			Assembler(".data\nx: .mot 5 .global\n.text\ndebut:\n# boucle\nmovb %r1, $5\nnop\n", out string oxml);
			Assert.Equal(string.Join("\n",
				"<ROOTOXML >",
				"\t<DATA >",
				"\t\t<ETIQUETTE nom=\"x\" />",
				"\t\t<VARIABLE nom=\"x\" type=\".mot\" code=\"0000000000000101\" protection=\".global\" />",
				"\t</DATA >",
				"\t<TEXT >",
				"\t\t<ETIQUETTE nom=\"debut\" />",
				"\t\t<COMMENT text=\"# boucle\" />",
				"\t\t<INSTRUCTION nom=\"movb\" code=\"0001 0 01 00000101\" />",
				"\t\t<INSTRUCTION nom=\"nop\" code=\"0000\" />",
				"\t</TEXT >",
				"</ROOTOXML >", ""), oxml);
		}

		[Fact]
		public void ModesDAdressageDeuxiemeProfilEtLigneVide()
		{
			// The blank second line must be skipped; the bare label x stays as its name in the
			// code, and 100 is coded over 16 bits as 0000000001100100.
			Assembler(".text\n\nmovw %r2, x\njmp 100\nld %r3, (%r1)\nst (0x10), %r3\nlea %r0, $x\n", out string oxml);
			Assert.Contains("<INSTRUCTION nom=\"movw\" code=\"0010 1 10 x\" />", oxml);
			Assert.Contains("<INSTRUCTION nom=\"jmp\" code=\"0110 0000000001100100\" />", oxml);
			Assert.Contains("<INSTRUCTION nom=\"ld\" code=\"0100 11 01\" />", oxml);
			Assert.Contains("<INSTRUCTION nom=\"st\" code=\"0101 0000000000010000 11\" />", oxml);
			Assert.Contains("<INSTRUCTION nom=\"lea\" code=\"0011 00 x\" />", oxml);
		}

		[Fact]
		public void AideEtMauvaisNombreDArguments()
		{
			// Both -h and a wrong number of arguments print the usage line.
			Assert.StartsWith("zelda [-h] fichier_source fichier_destination fichier_codage", Lancer("-h"));
			Assert.StartsWith("zelda [-h] fichier_source fichier_destination fichier_codage", Lancer("a", "b"));
		}

		[Fact]
		public void ErreurLexicaleSurLaDerniereLigne()
		{
			string sortie = Assembler(".text\nnop\nmovb %r1, ?", out string oxml);
			Assert.Contains("Erreur lexical Ligne : 2", sortie);
			Assert.Contains("Il y a 1 erreur(s) lexical.", sortie);
			Assert.Equal("", oxml);
		}

		[Fact]
		public void AucunProfilNeConvient()
		{
			// 300 does not fit in the octet of the immediate profile
			string sortie = Assembler(".text\nmovb %r1, $300\n", out string oxml);
			Assert.Contains("\tLes profils possibles pour movb sont :\n"
				+ "\t\tmov[taille] (registre direct reg) (immediat octet)\n"
				+ "\t\tmov[taille] (registre direct reg) (direct adress)\n"
				+ "1 erreur(s); la compilation à échoué.", sortie);
			Assert.Equal("", oxml);

			// no type codes this number: the profile is refused, and no OXML is written
			sortie = Assembler(".text\nnop\njmp 1" + new string('0', 40) + "\nnop\n", out oxml);
			Assert.Contains("Les profils possibles pour jmp sont :\n\t\tjmp (direct adress)\n1 erreur(s)", sortie);
			Assert.Equal("", oxml);
		}

		[Fact]
		public void SourceDeDixMilleLignes()
		{
			StringBuilder source = new StringBuilder(".text\n");
			for (int i = 0; i < 10000; i++)
				source.Append("movb %r1, $5\n");
			Assembler(source.ToString(), out string oxml);
			Assert.EndsWith("\t\t<INSTRUCTION nom=\"movb\" code=\"0001 0 01 00000101\" />\n\t</TEXT >\n</ROOTOXML >\n", oxml);
			// Counts newlines: 10,000 instruction lines plus six structural lines, each ending in
			// a newline.
			Assert.Equal(10006, oxml.Split('\n').Length - 1);
		}

		[Fact]
		public void ErreursDeDataPuisDeText()
		{
			// Errors in data do not stop checking text; the total of 4 also counts y, declared
			// without a value.
			string sortie = Assembler(".data\ny: .octet\nx: .mot 1\nx: .mot 2\nz: .octet 300\n.text\nfoo\n", out string oxml);
			Assert.Contains("L'etiquette x:existe déjà.", sortie);
			Assert.Contains("Erreur syntaxique Ligne : 4\n\tLa valeur 300 ne peut pas être codée par entier8.", sortie);
			Assert.Contains("Erreur syntaxique Ligne : 6", sortie);
			Assert.Contains("4 erreur(s); la compilation à échoué.", sortie);
			Assert.Equal("", oxml);
		}

		[Fact]
		public void CodageSansAdressDllInvalideSourceAbsente()
		{
			string dossier = Directory.CreateTempSubdirectory().FullName;
			string sansadress = Path.Combine(dossier, "sansadress.cxml");
			// This file declares only mot, so loading must fail on the missing adress type.
			File.WriteAllText(sansadress, "<CXML script=\"bin/CodeurCible.dll\"><TYPE nom=\"mot\" script=\"naturel16\" /></CXML>");
			string dllinvalide = Path.Combine(dossier, "dllinvalide.cxml");
			// Points the script at the assembly holding MiniLexer, an existing file that the
			// expected message reports as not a valid coding dll.
			File.WriteAllText(dllinvalide, "<CXML script=\"" + typeof(MiniLexer).Assembly.Location + "\"><TYPE nom=\"adress\" script=\"naturel16\" /></CXML>");

			Assert.Contains("n'a pas défini le type adress", Assembler(".text\nnop\n", out _, sansadress));
			Assert.Contains("La dll de codage des types(" + typeof(MiniLexer).Assembly.Location + ") n'est pas valide", Assembler(".text\nnop\n", out _, dllinvalide));
			// A missing source is reported by its full path, still with exit code 0.
			Assert.Contains("Impossible d'ouvrir le fichier " + Path.Combine(dossier, "absente.asm"), Lancer(Path.Combine(dossier, "absente.asm"), Path.Combine(dossier, "a.oxml"), Cible));
		}

		enum Jeton { Mot, Ident, Nombre }

		[Fact]
		public void MiniLexerLePlusLongPuisLePremierSinonNull()
		{
			// On ab9abc?, ab fits Mot and Ident with the same length and Mot wins as first; 9
			// gives Nombre, abc is longest as Ident, and ? matches nothing, so NextToken returns
			// null.
			MiniLexer lexer = new MiniLexer(typeof(Jeton), "ab", "[a-z]+", "[0-9]+");
			lexer.Text = "ab9abc?";
			Assert.Equal(Jeton.Mot, lexer.NextToken());
			Assert.Equal(Jeton.Nombre, lexer.NextToken());
			Assert.Equal(Jeton.Ident, lexer.NextToken());
			Assert.Equal("abc", lexer.TokenString);
			Assert.Null(lexer.NextToken());
		}

		[Fact]
		public void MiniLexerAutantDeMembresQueDeMotifs()
		{
			// Two patterns for a three-member enum must throw, and Assert.Throws requires exactly
			// Exception, not a subclass.
			Assert.Throws<Exception>(() => new MiniLexer(typeof(Jeton), "ab", "[a-z]+"));
		}
	}
}
