/*
 * Replaces every character from a given set with '_' in a block name, falling back to a built-in
 * set when none is given.
 */
using System;
using System.Linq;

namespace JalriTix.Cad.Acd.Utilities
{
    public static class StringUtils
    {     

        public static string ReplaceInvalidCharsInBlockName(string blockname, string replacements)
        {
            // Null selects the built-in set, while an empty string replaces nothing. For example,
            // "a/b.c" with null gives "a_b_c".
            if (replacements != null)
            {
                foreach (char c in Convert.ToString(replacements).ToCharArray())
                {
                    if (blockname.Contains(c))
                    {
                        blockname = blockname.Replace(c, '_');
                    }
                }
            }
            else
            {
                // defaultchars for replacement are äöüßÄÖÜ!?=:!§$%/()=?`´+*#',.;~|[]{}\"";
                foreach (char c in "äöüßÄÖÜ!?=:!§$%/()=?`´+*#',.;~|[]{}\"".ToCharArray())
                {
                    if (blockname.Contains(c))
                    {
                        blockname = blockname.Replace(c, '_');
                    }
                }  
            }            

            return blockname;
            
        }
    }
}
