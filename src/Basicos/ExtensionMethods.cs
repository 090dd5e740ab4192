/*
 * Extension helpers that work on the string form of any object: hex codes of its Windows-1252
 * bytes, a numeric test, and conversion to double with 0 as the fallback. There is also a
 * format-string helper for doubles.
 */
using System;

namespace ZalreRo.Basicos
{
    public static class ExtensionMethods
    {
        public static string ToHexadecimal(this object objeto)
        {
            string StrLetra = "";
            string StrRetorno = "";
            for (int I = 0; I <= objeto.ToString().Length - 1; I++)
            {
                StrLetra = objeto.ToString().Substring(I, 1);
                // Each character becomes its code-page 1252 byte in lowercase hex with no padding,
                // so "A9" gives "41" + "39" = "4139". A byte below 16 adds only one digit.
                StrLetra = clsFuncoes.Asc(StrLetra).ToString("x");
                StrRetorno = StrRetorno + StrLetra;
            }
            return StrRetorno;
        }

        public static bool IsNumeric(this object objeto)
        {
            // A null input is replaced by false. Its text "False" does not parse, so null is
            // reported as not numeric.
            if (objeto == null)
                objeto = false;

            double retNum;
            return Double.TryParse(objeto.ToString(), out retNum);
        }

        public static string Formatar(this double objeto, string sFormato)
        {
            // sFormato becomes the format part of a composite placeholder, so "N2" gives "{0:N2}",
            // formatted with the current culture.
            return string.Format("{0:" + sFormato + "}", objeto);
        }

        public static double ToDouble(this object objeto)
        {
            double dblValor;
            if (double.TryParse(objeto.ToString(), out dblValor) == true)
                return dblValor;
            else
                return 0;
        }
    }
}
