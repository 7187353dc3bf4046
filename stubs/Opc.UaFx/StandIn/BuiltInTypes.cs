// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the .NET type each built-in data
// type travels as, and the NodeSet2 XML form of a built-in value.
using System;
using System.Xml;
using System.Xml.Linq;

namespace Opc.UaFx.StandIn
{
    /// <summary>
    /// Maps each OPC UA built-in data type to the .NET type its values travel as, and turns a
    /// NodeSet2 value element into such a value, parsing its trimmed text with XmlConvert, Guid or
    /// Base64 as the type needs. For LocalizedText and QualifiedName, GetPart takes the text of the
    /// child named Text or Name, or the whole element's text when there is no such child. In Parse,
    /// types without a case of their own, String among them, give the element's untrimmed text.
    /// </summary>
    internal static class BuiltInTypes
    {
        public static Type GetClrType(OpcDataType type)
        {
            switch (type)
            {
                case OpcDataType.Boolean: return typeof(bool);
                case OpcDataType.SByte: return typeof(sbyte);
                case OpcDataType.Byte: return typeof(byte);
                case OpcDataType.Int16: return typeof(short);
                case OpcDataType.UInt16: return typeof(ushort);
                case OpcDataType.Int32: return typeof(int);
                case OpcDataType.UInt32: return typeof(uint);
                case OpcDataType.Int64: return typeof(long);
                case OpcDataType.UInt64: return typeof(ulong);
                case OpcDataType.Float: return typeof(float);
                case OpcDataType.Double: return typeof(double);
                case OpcDataType.String: return typeof(string);
                case OpcDataType.DateTime: return typeof(DateTime);
                case OpcDataType.Guid: return typeof(Guid);
                case OpcDataType.ByteString: return typeof(byte[]);
                case OpcDataType.XmlElement: return typeof(string);
                case OpcDataType.NodeId: return typeof(OpcNodeId);
                case OpcDataType.ExpandedNodeId: return typeof(OpcNodeId);
                case OpcDataType.StatusCode: return typeof(OpcStatusCode);
                case OpcDataType.QualifiedName: return typeof(string);
                case OpcDataType.LocalizedText: return typeof(string);
                case OpcDataType.ExtensionObject: return typeof(object[]);
                case OpcDataType.DataValue: return typeof(OpcValue);
                case OpcDataType.Enumeration: return typeof(int);
                default: return typeof(object);
            }
        }

        // Parses the content of an element that holds one value of the type, such as <Int32>5</Int32>
        // or <NodeId><Identifier>i=6</Identifier></NodeId>.
        public static object Parse(OpcDataType type, XElement element)
        {
            string text = element.Value.Trim();
            switch (type)
            {
                case OpcDataType.Boolean: return XmlConvert.ToBoolean(text);
                case OpcDataType.SByte: return XmlConvert.ToSByte(text);
                case OpcDataType.Byte: return XmlConvert.ToByte(text);
                case OpcDataType.Int16: return XmlConvert.ToInt16(text);
                case OpcDataType.UInt16: return XmlConvert.ToUInt16(text);
                case OpcDataType.Int32: return XmlConvert.ToInt32(text);
                case OpcDataType.UInt32: return XmlConvert.ToUInt32(text);
                case OpcDataType.Int64: return XmlConvert.ToInt64(text);
                case OpcDataType.UInt64: return XmlConvert.ToUInt64(text);
                case OpcDataType.Float: return XmlConvert.ToSingle(text);
                case OpcDataType.Double: return XmlConvert.ToDouble(text);
                case OpcDataType.DateTime: return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
                case OpcDataType.Guid: return new Guid(text);
                case OpcDataType.ByteString: return Convert.FromBase64String(text);
                case OpcDataType.NodeId:
                case OpcDataType.ExpandedNodeId: return OpcNodeId.Parse(text);
                case OpcDataType.StatusCode: return (OpcStatusCode)XmlConvert.ToUInt32(text);
                case OpcDataType.LocalizedText: return GetPart(element, "Text");
                case OpcDataType.QualifiedName: return GetPart(element, "Name");
                // An enumeration is written as its name and value, "Running_1".
                case OpcDataType.Enumeration: return XmlConvert.ToInt32(text.Substring(text.LastIndexOf('_') + 1));
                default: return element.Value;
            }
        }

        private static string GetPart(XElement element, string name)
        {
            foreach (XElement part in element.Elements())
            {
                if (part.Name.LocalName == name)
                {
                    return part.Value;
                }
            }
            return element.Value;
        }
    }
}
