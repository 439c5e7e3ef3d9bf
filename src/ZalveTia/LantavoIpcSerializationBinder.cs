using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace De.Lantavo.Ipc
{
    /// <summary>
    /// Lets the serializer of LantavoIpcChannelBase create only the types that commands and replies are made of:
    /// this library's types, plain values, arrays, lists and dictionaries of them, and exceptions
    /// </summary>
    internal sealed class LantavoIpcSerializationBinder : SerializationBinder
    {
        private static readonly Type[] AllowedGenericTypes = { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) };
        /// <summary>
        /// These two runtime types are internal and reached only through instances: serialized
        /// dictionaries carry their comparer, and exceptions carry their Data.
        /// </summary>
        private static readonly Type[] AllowedTypes =
        {
            typeof(string), typeof(Guid), typeof(DateTime), typeof(TimeSpan), typeof(decimal),
            EqualityComparer<byte>.Default.GetType(), new Exception().Data.GetType()
        };

        /// <summary>
        /// An unresolvable or unlisted type throws SerializationException, so the frame is never
        /// turned into that type.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // "0" stands for mscorlib in what NetDataContractSerializer writes
            Type type = Type.GetType(typeName + ", " + (assemblyName == "0" ? typeof(object).Assembly.FullName : assemblyName));
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException(string.Format("Type {0} from {1} is not a part of an IPC command", typeName, assemblyName));
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.HasElementType)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                // Each argument is checked too: Dictionary<string, List<int>> passes,
                // List<StringBuilder> fails.
                return AllowedGenericTypes.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
            }
            // Exceptions from any assembly pass, so replies keep their exception and inner
            // exception types.
            return type.Assembly == typeof(LantavoIpcSerializationBinder).Assembly || type.IsPrimitive || type.IsEnum
                || AllowedTypes.Contains(type) || typeof(Exception).IsAssignableFrom(type);
        }
    }
}
