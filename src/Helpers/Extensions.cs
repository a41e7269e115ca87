/*
 * Copies property values from one object onto another, possibly of a different type, after first
 * making a deep copy of the source through XML serialization.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Xml.Serialization;

namespace PrivoLia.Helpers
{
    public static class Extensions
    {
        public static void CopyTo<T, T2>(this T source, T2 output)
        {
            var serializer = new XmlSerializer(typeof(T));

            TextWriter textWriter = new StringWriter();
            serializer.Serialize(textWriter, source);

            var reader = new StringReader(textWriter.ToString());
            // Values are read from this deserialized copy rather than from source, so only what
            // XmlSerializer round-trips carries over.
            var copy = (T)serializer.Deserialize(reader);

            var srcProps = typeof(T).GetRuntimeProperties().ToList();

            var outProps = typeof(T2).GetRuntimeProperties().ToList();

            foreach (var prop in srcProps.Where(p => p.PropertyType != typeof(ICommand)).ToList())
            {
                // A property is copied only when the output has one with the same name and the
                // same type, and ICommand properties are always skipped.
                var outProp = outProps.FirstOrDefault(p => p.Name == prop.Name && p.PropertyType == prop.PropertyType);
                outProp?.SetValue(output, prop.GetValue(copy));
            }
        }
    }
}
