/*
 * Formats an object for error messages as its ToString text, then one "Name = value" line per
 * public property, then a blank line. GetNewline supplies the separator placed between a message
 * and these details.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace MG4ArcGIS
{
    /* Derives object's properties to string */
    public static class ObjectToString
    {
        public static string GetToString(object o)
        {
            // o must not be null, because calling ToString on null throws.
            string toString = o.ToString() + "\n";

            PropertyInfo[] properties = o.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                try
                {
                    // Properties whose getter throws, such as indexers read without arguments, are
                    // traced and left out. For example, the string "2D" gives "2D\nLength =
                    // 2\n\n".
                    toString = toString + property.Name + " = " + property.GetValue(o, null) + "\n";
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                }
            }

            toString = toString + "\n";

            return toString;
        }

        public static string GetNewline() 
        {
            return "\n\n";
        }
    }
}
