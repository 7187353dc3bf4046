// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a node's id, a namespace index
// with a numeric (i=) or string (s=) identifier, written as "i=85", "ns=2;i=5001" or
// "ns=2;s=Machine/Speed".
using System;
using System.Globalization;

namespace Opc.UaFx
{
    [Serializable]
    public sealed class OpcNodeId : IEquatable<OpcNodeId>
    {
        public const char DefaultSeparator = '/';

        public OpcNodeId(int id)
            : this(id, 0)
        {
        }

        public OpcNodeId(int id, int namespaceIndex)
        {
            Value = id;
            NamespaceIndex = namespaceIndex;
        }

        public OpcNodeId(string id, int namespaceIndex)
        {
            Value = id ?? throw new ArgumentNullException(nameof(id));
            NamespaceIndex = namespaceIndex;
        }

        public static OpcNodeIdFactory Factory { get; set; } = new OpcNominalNodeIdFactory();

        // An int for a numeric id, a string for a string id.
        public object Value { get; }

        public int NamespaceIndex { get; }

        /// <summary>
        /// Only i= and s= identifiers parse here, each with an optional numeric ns= prefix; g=
        /// (Guid) and b= (opaque) identifiers, which the OPC UA node id syntax also has, throw a
        /// FormatException in this stub.
        /// </summary>
        public static OpcNodeId Parse(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            int namespaceIndex = 0;
            string rest = text.Trim();
            if (rest.StartsWith("ns=", StringComparison.Ordinal))
            {
                int end = rest.IndexOf(';');
                if (end < 0 || !int.TryParse(rest.Substring(3, end - 3), NumberStyles.None, CultureInfo.InvariantCulture, out namespaceIndex))
                {
                    throw new FormatException("Invalid node id: " + text);
                }
                rest = rest.Substring(end + 1);
            }

            int number;
            if (rest.StartsWith("i=", StringComparison.Ordinal) && int.TryParse(rest.Substring(2), NumberStyles.None, CultureInfo.InvariantCulture, out number))
            {
                return new OpcNodeId(number, namespaceIndex);
            }
            if (rest.StartsWith("s=", StringComparison.Ordinal))
            {
                return new OpcNodeId(rest.Substring(2), namespaceIndex);
            }
            throw new FormatException("Invalid node id: " + text);
        }

        public static bool Equals(OpcNodeId a, OpcNodeId b, OpcNodeIdComparison comparison)
        {
            return a == b;
        }

        public bool Equals(OpcNodeId other)
        {
            return !ReferenceEquals(other, null) && NamespaceIndex == other.NamespaceIndex && Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as OpcNodeId);
        }

        public override int GetHashCode()
        {
            return NamespaceIndex * 397 ^ Value.GetHashCode();
        }

        public static bool operator ==(OpcNodeId a, OpcNodeId b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(OpcNodeId a, OpcNodeId b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            string prefix = NamespaceIndex == 0 ? string.Empty : "ns=" + NamespaceIndex.ToString(CultureInfo.InvariantCulture) + ";";
            return Value is int ? prefix + "i=" + ((int)Value).ToString(CultureInfo.InvariantCulture) : prefix + "s=" + Value;
        }
    }
}
