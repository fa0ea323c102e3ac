/*
 * Holds one lexed token together with the text it matched and its line number; the values are set
 * once by the constructor and only read afterwards, and ToString packs them into a bracketed form.
 */
using Lexer;

namespace Ocarina.Zelda.Structure
{
    public class TokenInfo
    {
        public int numligne
        {
            get { return v_num_ligne; }
        }
        public string chaine
        {
            get { return v_chaine; }
        }
        public Token token
        {
            get { return v_token; }
        }

        private int v_num_ligne = 0;
        private string v_chaine = "";
        /// <summary>
        /// The single constructor overwrites all three field initializers.
        /// </summary>
        private Token v_token = Token.Tident;
        public TokenInfo(Token token, string chaine, int ligne)
        {
            v_token = token;
            v_chaine = chaine;
            v_num_ligne = ligne;
        }

        public override string ToString()
        {
            // Produces "[token:text,line]", with no escaping of the text.
            return "[" + token + ":" + chaine + "," + numligne + "]";
        }


    }
}
