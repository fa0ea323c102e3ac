// Cible d'exemple : ce plug-in tient lieu de celui qu'apporte l'utilisateur avec sa cible.
using System;
using System.Globalization;
using System.Numerics;
using Ocarina.Plugin;

namespace Cible
{
	/// <summary>
	/// Codages : entierN (complément à deux sur N bits), naturelN (non signé sur N bits),
	/// flottant32 (IEEE simple précision). Valeurs : décimal signé, 0x, 0b, décimal à virgule.
	/// </summary>
	public class CodeurCible : ScriptCoder
	{
		public string GiveMeCode(string script, string valeur, string texte)
		{
			BadArgument erreur = new BadArgument("La valeur "+texte+" ne peut pas être codée par "+script+".");
			BigInteger entier;
			bool estentier;
			if (valeur.StartsWith("0x"))
				estentier = BigInteger.TryParse("0"+valeur.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out entier);
			else if (valeur.StartsWith("0b"))
				estentier = BigInteger.TryParse("0"+valeur.Substring(2), NumberStyles.AllowBinarySpecifier, CultureInfo.InvariantCulture, out entier);
			else
				estentier = BigInteger.TryParse(valeur, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out entier);

			if (script == "flottant32")
			{
				double reel = (double)entier;
				if (!estentier && !double.TryParse(valeur, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out reel))
					throw erreur;
				float f = (float)reel;
				if (!float.IsFinite(f))
					throw erreur;
				return Convert.ToString(BitConverter.SingleToInt32Bits(f), 2).PadLeft(32, '0');
			}

			bool signe = script.StartsWith("entier");
			int bits;
			if (!estentier || !(signe || script.StartsWith("naturel")) || !int.TryParse(script.Substring(signe ? 6 : 7), out bits) || bits < 1 || bits > 64)
				throw erreur;
			BigInteger min = signe ? -(BigInteger.One << (bits-1)) : BigInteger.Zero;
			BigInteger max = (BigInteger.One << (signe ? bits-1 : bits)) - 1;
			if (entier < min || entier > max)
				throw erreur;
			if (entier < 0)
				entier += BigInteger.One << bits;
			return Convert.ToString((long)(ulong)entier, 2).PadLeft(bits, '0');
		}
	}
}
