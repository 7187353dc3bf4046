// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): reads a UA NodeSet2 XML file
// into an address space, with the namespace-0 data types built in where the file does not define
// them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Opc.UaFx.StandIn
{
    internal static class NodeSetReader
    {
        private static readonly XNamespace Ua = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd";

        private static readonly Dictionary<string, OpcNodeCategory> NodeElements = new Dictionary<string, OpcNodeCategory>
        {
            { "UAObject", OpcNodeCategory.Object },
            { "UAVariable", OpcNodeCategory.Variable },
            { "UAMethod", OpcNodeCategory.Method },
            { "UAObjectType", OpcNodeCategory.ObjectType },
            { "UAVariableType", OpcNodeCategory.VariableType },
            { "UADataType", OpcNodeCategory.DataType },
            { "UAReferenceType", OpcNodeCategory.ReferenceType },
            { "UAView", OpcNodeCategory.View }
        };

        // Reference types are kept by name; a file may also give them by their namespace-0 id.
        private static readonly Dictionary<string, string> ReferenceTypeNames = new Dictionary<string, string>
        {
            { "i=35", "Organizes" },
            { "i=40", "HasTypeDefinition" },
            { "i=45", "HasSubtype" },
            { "i=46", "HasProperty" },
            { "i=47", "HasComponent" }
        };

        // The file's own nodes; the built-in data types and the nodes they add are left out.
        public static AddressSpace Read(string fileName, out int ownDataTypes)
        {
            XElement root = XDocument.Load(fileName).Root;
            if (root == null || root.Name != Ua + "UANodeSet")
            {
                throw new FormatException("Not a UA NodeSet2 file: " + fileName);
            }
            Dictionary<string, string> aliases = root.Elements(Ua + "Aliases").Elements(Ua + "Alias")
                .ToDictionary(a => (string)a.Attribute("Alias"), a => a.Value.Trim());
            string name = (string)root.Elements(Ua + "Models").Elements(Ua + "Model").Attributes("ModelUri").FirstOrDefault()
                ?? (string)root.Elements(Ua + "NamespaceUris").Elements(Ua + "Uri").FirstOrDefault()
                ?? Path.GetFileNameWithoutExtension(fileName);
            AddressSpace space = new AddressSpace(name);

            foreach (XElement element in root.Elements())
            {
                OpcNodeCategory category;
                if (NodeElements.TryGetValue(element.Name.LocalName, out category))
                {
                    space.Add(ReadNode(element, category, aliases));
                }
            }
            ownDataTypes = space.Nodes.Count(n => n.Category == OpcNodeCategory.DataType);

            AddBuiltInDataTypes(space);
            AddBaseFolders(space);
            AddInverseReferences(space);
            foreach (UaNode node in space.Nodes.Where(n => n.ValueElement != null))
            {
                node.Value = ReadValue(space, node.ValueElement);
            }
            return space;
        }

        private static UaNode ReadNode(XElement element, OpcNodeCategory category, Dictionary<string, string> aliases)
        {
            string browseName = (string)element.Attribute("BrowseName") ?? string.Empty;
            // A browse name is written with its namespace index, "2:Speed".
            int colon = browseName.IndexOf(':');
            if (colon > 0 && browseName.Take(colon).All(char.IsDigit))
            {
                browseName = browseName.Substring(colon + 1);
            }
            UaNode node = new UaNode(OpcNodeId.Parse((string)element.Attribute("NodeId")), category, browseName)
            {
                Description = (string)element.Element(Ua + "Description"),
                ValueRank = (int?)element.Attribute("ValueRank") ?? -1,
                AccessLevel = (OpcAccessLevel)((int?)element.Attribute("AccessLevel") ?? 1),
                Historizing = (bool?)element.Attribute("Historizing") ?? false,
                IsAbstract = (bool?)element.Attribute("IsAbstract") ?? false,
                ValueElement = element.Element(Ua + "Value")?.Elements().FirstOrDefault()
            };
            node.DisplayName = (string)element.Element(Ua + "DisplayName") ?? browseName;
            string dataType = (string)element.Attribute("DataType");
            if (dataType != null)
            {
                node.DataTypeId = ResolveId(dataType, aliases);
            }

            foreach (XElement reference in element.Elements(Ua + "References").Elements(Ua + "Reference"))
            {
                string type = (string)reference.Attribute("ReferenceType");
                string typeId = aliases.ContainsKey(type) ? aliases[type] : type;
                node.References.Add(new UaReference(
                    ReferenceTypeNames.ContainsKey(typeId) ? ReferenceTypeNames[typeId] : type,
                    ResolveId(reference.Value, aliases),
                    (bool?)reference.Attribute("IsForward") ?? true));
            }

            XElement definition = element.Element(Ua + "Definition");
            if (definition != null)
            {
                // An enumeration's fields carry a Value; a structure's fields carry a DataType.
                node.Fields = definition.Elements(Ua + "Field").Select(f => new OpcDataFieldInfo(
                    (string)f.Attribute("Name"),
                    f.Attribute("Value") != null ? null : ResolveId((string)f.Attribute("DataType") ?? "i=24", aliases),
                    (int?)f.Attribute("ValueRank") ?? -1,
                    (int?)f.Attribute("Value") ?? 0,
                    (string)f.Element(Ua + "Description"))).ToList();
            }

            // The stand-in keeps a file node's content in the node set, as the text of a
            // <FileContent> element in the node's extensions.
            XElement content = element.Elements(Ua + "Extensions").Elements(Ua + "Extension").Elements()
                .FirstOrDefault(e => e.Name.LocalName == "FileContent");
            if (content != null)
            {
                node.FileContent = Encoding.UTF8.GetBytes(content.Value);
            }
            return node;
        }

        private static OpcNodeId ResolveId(string text, Dictionary<string, string> aliases)
        {
            string id = text.Trim();
            return OpcNodeId.Parse(aliases.ContainsKey(id) ? aliases[id] : id);
        }

        private static void AddBuiltInDataTypes(AddressSpace space)
        {
            OpcNodeId baseDataType = new OpcNodeId((int)OpcDataType.Variant);
            AddBuiltIn(space, baseDataType, "BaseDataType", null);
            // Every built-in type is linked here directly under BaseDataType by one inverse
            // HasSubtype reference. In OPC UA namespace 0, several types sit deeper, such as Int32
            // under Integer under Number, so asking this space for a type's parent can give
            // BaseDataType where a server gives the intermediate type.
            foreach (OpcDataType type in Enum.GetValues(typeof(OpcDataType)))
            {
                if (type != OpcDataType.Null && type != OpcDataType.Variant)
                {
                    // Id 22 is the Structure data type, the base of every structure.
                    AddBuiltIn(space, new OpcNodeId((int)type), type == OpcDataType.ExtensionObject ? "Structure" : type.ToString(), baseDataType);
                }
            }
        }

        // A companion file leaves out the namespace-0 folders; they are added so that its types
        // can be browsed from the root like a server's.
        private static void AddBaseFolders(AddressSpace space)
        {
            AddFolder(space, 84, "Root", OpcNodeCategory.Object, 85, 86, 87);
            AddFolder(space, 85, "Objects", OpcNodeCategory.Object);
            // Types organizes only ObjectTypes and DataTypes here. In OPC UA namespace 0, it also
            // organizes the VariableTypes, ReferenceTypes and EventTypes folders, and Objects
            // holds the Server object; this reader adds none of these.
            AddFolder(space, 86, "Types", OpcNodeCategory.Object, 88, 90);
            AddFolder(space, 87, "Views", OpcNodeCategory.Object);
            AddFolder(space, 88, "ObjectTypes", OpcNodeCategory.Object, 58);
            AddFolder(space, 90, "DataTypes", OpcNodeCategory.Object, (int)OpcDataType.Variant);
            AddFolder(space, 58, "BaseObjectType", OpcNodeCategory.ObjectType);
        }

        private static void AddFolder(AddressSpace space, int id, string name, OpcNodeCategory category, params int[] children)
        {
            if (space.Find(new OpcNodeId(id)) == null)
            {
                UaNode node = new UaNode(new OpcNodeId(id), category, name);
                foreach (int child in children)
                {
                    node.References.Add(new UaReference("Organizes", new OpcNodeId(child), true));
                }
                space.Add(node);
            }
        }

        private static void AddBuiltIn(AddressSpace space, OpcNodeId id, string name, OpcNodeId baseId)
        {
            if (space.Find(id) == null)
            {
                UaNode node = new UaNode(id, OpcNodeCategory.DataType, name)
                {
                    IsAbstract = baseId == null || name == "Structure" || name == "Enumeration"
                };
                if (baseId != null)
                {
                    node.References.Add(new UaReference("HasSubtype", baseId, false));
                }
                space.Add(node);
            }
        }

        // A reference written on one end is also held by the other, so each node can be browsed
        // forward and asked for its parent type.
        private static void AddInverseReferences(AddressSpace space)
        {
            foreach (UaNode node in space.Nodes.ToList())
            {
                foreach (UaReference reference in node.References.ToList())
                {
                    UaNode target = space.Find(reference.Target);
                    if (target != null && !target.References.Any(r => r.ReferenceType == reference.ReferenceType && r.Target == node.NodeId && r.IsForward != reference.IsForward))
                    {
                        target.References.Add(new UaReference(reference.ReferenceType, node.NodeId, !reference.IsForward));
                    }
                }
            }
        }

        // A value is written as an element named after its type: <Int32>, <ListOfInt32>, or an
        // <ExtensionObject> whose body is named after its structure data type.
        private static object ReadValue(AddressSpace space, XElement element)
        {
            string typeName = element.Name.LocalName;
            if (typeName.StartsWith("ListOf", StringComparison.Ordinal))
            {
                object[] items = element.Elements().Select(e => ReadValue(space, e)).ToArray();
                OpcDataType itemType;
                Array array = Array.CreateInstance(Enum.TryParse(typeName.Substring(6), out itemType) ? BuiltInTypes.GetClrType(itemType) : typeof(object), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (typeName == "ExtensionObject")
            {
                XElement body = element.Elements().FirstOrDefault(e => e.Name.LocalName == "Body")?.Elements().FirstOrDefault();
                UaNode type = body == null ? null : space.Nodes.FirstOrDefault(n => n.Category == OpcNodeCategory.DataType && n.BrowseName == body.Name.LocalName);
                return body == null ? null : ReadStructure(space, type, body);
            }
            OpcDataType builtIn;
            return Enum.TryParse(typeName, out builtIn) ? BuiltInTypes.Parse(builtIn, element) : element.Value;
        }

        // A structure's value is its field values in field order; an unknown structure gives the
        // texts of its elements.
        private static object[] ReadStructure(AddressSpace space, UaNode type, XElement body)
        {
            if (type?.Fields == null)
            {
                return body.Elements().Select(e => (object)e.Value).ToArray();
            }
            return type.Fields.Select(field =>
            {
                XElement element = body.Elements().FirstOrDefault(e => e.Name.LocalName == field.Name);
                return element == null ? null : ReadField(space, field, element);
            }).ToArray();
        }

        private static object ReadField(AddressSpace space, OpcDataFieldInfo field, XElement element)
        {
            if (field.ValueRank >= 1)
            {
                OpcDataFieldInfo item = new OpcDataFieldInfo(field.Name, field.DataTypeId, -1, 0, null);
                object[] items = element.Elements().Select(e => ReadField(space, item, e)).ToArray();
                Array array = Array.CreateInstance(BuiltInTypes.GetClrType(space.GetBuiltInType(field.DataTypeId)), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            OpcDataType type = space.GetBuiltInType(field.DataTypeId);
            return type == OpcDataType.ExtensionObject
                ? ReadStructure(space, space.Find(field.DataTypeId), element)
                : BuiltInTypes.Parse(type, element);
        }
    }
}
