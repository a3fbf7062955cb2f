/*
 * Looks up localized strings by resource name.
 */
using System.Text;

namespace batcher
{
    class TextUtil
    {
        /// <summary>
        /// A missing resource falls back to the key itself, with a "(translate this!)" marker
        /// appended only while a debugger is attached.
        /// </summary>
        public static string Str(string rname)
        {
            string rs = Properties.Resources.ResourceManager.GetString(rname);
            if (rs == null)
            {
                string suffix = string.Empty;
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    suffix = "     (translate this!)";
                }
                return rname + suffix;
            }
            return rs;
        }
    }
}
