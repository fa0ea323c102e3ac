using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Lexer {
	/// <summary>
	/// Petit lexer
	/// </summary>
	public class MiniLexer {
		private int FCurPos;
		private object FCurToken;
		private string[] FPatterns;
		private Regex[] FRegExs;
		private string FText;
		private string FTokenString;
		private Type FType;
		private ArrayList FValues;

		/// <summary>
		/// MiniLexer constructor
		/// </summary>
		/// <param name="enumType">The type exposing the token values</param>
		/// <param name="patterns">The patterns to extract</param>
		public MiniLexer(Type enumType, params string[] patterns) {
			if(enumType == null)
				throw new ArgumentNullException("enumType", "ce paramètre doit être != null");
			if(patterns == null)
				throw new ArgumentNullException("patterns", "ce paramètre doit être != null");
			if(!enumType.IsEnum)
				throw new ArgumentException("cet argument doit être un enum", "enumType");
			// Token values are matched to patterns by position, so the enum must declare its
			// members in the same order as the patterns.
			if(Enum.GetNames(enumType).Length != patterns.Length)
				throw new Exception("enumType.Length != patterns.Length !");

			FType = enumType;
			FPatterns = patterns;
			// FValues holds the enum values in declaration order; index i of FRegExs yields
			// FValues[i].
			FValues = new ArrayList( Enum.GetValues(FType) );

			int index = 0;
			FRegExs = new Regex[FPatterns.Length];
			foreach(string pattern in FPatterns) {
				FRegExs[index] = new Regex(pattern);
				++index;
			}
		}

		/// <summary>
		/// Return the next token of the input
		/// </summary>
		/// <returns>An instance of <see cref="enumType"/> or null if no more token</returns>
		public object NextToken() {
			int curtok = -1;
			int curlen = -1;

			for(int i = 0;i < FRegExs.Length;++i) {
				Regex ex = FRegExs[i];
				Match m = ex.Match(FText, FCurPos);

				// Only a match starting exactly at FCurPos counts; strictly greater length means
				// on a tie the earlier pattern wins. Zero-length matches are accepted and leave
				// FCurPos unchanged.
				if(m.Success && m.Index == FCurPos && m.Length > curlen) {
					curtok = i;
					curlen = m.Length;
				}
			}

			// When nothing matches, FTokenString keeps the previous text and FCurPos does not
			// move.
			if(curtok != -1) {
				FTokenString = FText.Substring(FCurPos, curlen);
				FCurPos += curlen;
				FCurToken = FValues[curtok];
			} else
				FCurToken = null;

			return FCurToken;
		}

		/// <summary>
		/// Return the token as string
		/// </summary>
		public string TokenString {
			get {
				return FTokenString;
			}
		}

		/// <summary>
		/// Return the token; to cast as <see cref="enumType"/>
		/// </summary>
		public object Token {
			get {
				return FCurToken;
			}
		}

		/// <summary>
		/// Text must be set first, otherwise FText is null and this throws.
		/// </summary>
		public bool Eof {
			get {
				return FCurPos >= FText.Length;
			}
		}

		public string Text {
			get {
				return FText;
			}
			set {
				// Setting Text restarts scanning from the first character.
				FText = value;
				FCurPos = 0;
				FTokenString = string.Empty;
			}
		}
	}
}
