/*
 * Parsers turn a typed argument string into its parameter's type, and the state keys them by each
 * of SupportedTypes. BasicTypeParser uses Convert.ChangeType with the invariant culture, so "x"
 * for Int32 throws and double has no parser here.
 */
using System;
using System.Globalization;

namespace SkyConsole.Model
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConsoleTypeParserAttribute : Attribute
    {
    }

    public interface ITypeParser
    {
        Type[] SupportedTypes { get; }
        object Parse(string value, Type type, string name);
    }

    [ConsoleTypeParser]
    public class BasicTypeParser : ITypeParser
    {
        public Type[] SupportedTypes => new[] { typeof(string), typeof(int), typeof(float), typeof(bool) };

        public object Parse(string value, Type type, string name)
        {
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
