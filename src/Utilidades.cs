/*
 * String helpers: one replaces accented letters and some punctuation with plain forms, the other
 * turns a value into a SQL literal text.
 */
using System;
using System.Web;

namespace ralsaRa.Model
{
    public class Utilidades
    {
        /// <summary>
        /// Maps each character in place through removeCaracterEspecial, so length is kept; e.g.
        /// "São Paulo?" becomes "Sao Paulo-".
        /// </summary>
        public string removeCaracterEspecialString(string s)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(s);
            for (int i = 0; i < s.Length; i++)
            {
                sb[i] = removeCaracterEspecial(sb[i]);
            }
            return sb.ToString();
        }

        private char removeCaracterEspecial(char c)
        {
            // Each character here maps to the one at the same index in semAcentos; accented vowels
            // and ç become plain letters, and the punctuation tail maps to '-'.
            const string comAcentos = "áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ?&:/!;ºª°%‘’()\"”“";
            const string semAcentos = "aaaaaeeeeiiiiooooouuuucAAAAAEEEEIIIIOOOOOUUUUC------------------";

            for (int i = 0; i < comAcentos.Length; i++)
            {
                int pos = comAcentos.IndexOf(c);
                if (pos >= 0)
                {
                    c = Convert.ToChar(semAcentos.Substring(pos, 1));
                }
            }
            return c;
        }

        /// <summary>
        /// Picks a literal form by runtime type; a boxed nullable arrives as its inner type or
        /// null.
        /// </summary>
        public string toStringSQL(Object objeto)
        {
            string formato = "yyyy-MM-dd HH:mm:ss";

            if (objeto == null)
                return "NULL";

            if (objeto.GetType() == typeof(DateTime))
                return ("'" + ((DateTime?)objeto).Value.ToString(formato) + "'");

            if (objeto.GetType() == typeof(bool))
                if (!((bool)objeto))
                    return "0";
                else
                    return "1";

            // Decimal commas from the current culture become dots; e.g. 3.5 printed "3,5" is
            // returned as "3.5".
            if (objeto.GetType() == typeof(double) || objeto.GetType() == typeof(decimal) || objeto.GetType() == typeof(float))
                return (objeto.ToString().Replace(",", ".") ?? "");

            // Other numeric types such as long fall through and are quoted like text, e.g. 5L
            // becomes '5'.
            if (objeto.GetType() == typeof(int) || objeto.GetType() == typeof(Int16))
                return string.Format("{0}", objeto);

            // Single quotes become ´ instead of being doubled, so "O'Neil" becomes 'O´Neil'.
            return "'" + objeto.ToString().Replace("'", "´") + "'";
        }
    }
}
