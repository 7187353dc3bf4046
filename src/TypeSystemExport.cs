/*
 * Turns an OPC UA data type system and a list of type nodes into C# source for one data type,
 * object type or method, into a NodeSet2 XML document, or into a CSV file. TypeItem.GetAll
 * collects the type nodes by walking the Types folder of a server or a node set, and the
 * constructor takes them together with a name that feeds the file's origin comment and namespace
 * URIs. Data types outside namespace 0 always come from the type system, and GetOtherItems drops
 * items with the same ids so no node is written twice. The code writers share GetTypeName,
 * ToIdentifier and AppendMethod, and the XML writers share CreateNode and CreateReference.
 */
using Microsoft.CSharp;
using Opc.UaFx;
using Opc.UaFx.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

/// <summary>
/// Writes a data type system, and for a full export the type items found under the Types folder,
/// as C# code, as a NodeSet2 XML file or as a CSV spreadsheet.
/// </summary>
internal sealed class TypeSystemExport
{
    /// <summary>
    /// Namespace of the UANodeSet elements; every node, reference and alias element is created in
    /// it.
    /// </summary>
    private static readonly XNamespace NodeSetNamespace = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd";
    /// <summary>
    /// Namespace of the encoded values inside a Value element, used here only for method argument
    /// lists.
    /// </summary>
    private static readonly XNamespace TypesNamespace = "http://opcfoundation.org/UA/2008/02/Types.xsd";
    private static readonly CSharpCodeProvider CSharp = new CSharpCodeProvider();

    /// <summary>
    /// Goes into the origin comment of the XML file and is the base of every namespace URI written.
    /// </summary>
    private readonly string m_name;
    private readonly NodeSetSource m_source;
    private readonly OpcDataTypeSystem m_typeSystem;
    /// <summary>
    /// Never null, since the shorter constructor passes an empty array; with no items only the type
    /// system's data types are exported.
    /// </summary>
    private readonly TypeItem[] m_items;

    /// <summary>
    /// Exports only the data types of the type system, with no object types, variable types or
    /// declarations.
    /// </summary>
    public TypeSystemExport(string name, NodeSetSource source, OpcDataTypeSystem typeSystem)
        : this(name, source, typeSystem, new TypeItem[0])
    {
    }

    public TypeSystemExport(string name, NodeSetSource source, OpcDataTypeSystem typeSystem, TypeItem[] items)
    {
        m_name = name;
        m_source = source;
        m_typeSystem = typeSystem;
        m_items = items;
    }

    /// <summary>
    /// The server's name with the characters a file name cannot hold replaced; the save dialog adds
    /// the extension.
    /// </summary>
    public static string GetOpcNodeSetName(OpcClient client)
    {
        // Path.GetInvalidFileNameChars gives the characters the platform refuses in file names; on
        // Windows a server name such as "Plant:A" becomes "Plant_A".
        string name = client.UsedEndpoint.Server.Name.Value;
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return name;
    }

    /// <summary>
    /// Returns null for built-in types and for types that are neither enumerations nor structures,
    /// so callers must check before showing the text.
    /// </summary>
    public string GenerateForDataType(OpcDataTypeInfo type)
    {
        if (type.IsBuiltIn || !(type.IsEnum || type.IsStructure))
        {
            return null;
        }
        StringBuilder code = new StringBuilder();
        AppendComment(code, "", type.Name.Value + " (" + type.TypeId + ")");
        code.AppendLine((type.IsEnum ? "public enum " : "public class ") + ToIdentifier(type.Name.Value));
        code.AppendLine("{");
        foreach (OpcDataFieldInfo field in type.Fields)
        {
            AppendComment(code, "    ", field.Description);
            if (type.IsEnum)
            {
                // Each enumeration field becomes a member with its numeric value; the trailing
                // comma after the last member is legal C#.
                code.AppendLine("    " + ToIdentifier(field.Name) + " = " + field.Value + ",");
            }
            else
            {
                // A structure field becomes an auto property whose type GetTypeName resolves, with
                // [] added when the field's ValueRank is 0 or more.
                code.AppendLine("    public " + GetTypeName(field.DataTypeId, field.ValueRank) + " " + ToIdentifier(field.Name) + " { get; set; }");
            }
        }
        code.AppendLine("}");
        return code.ToString();
    }

    /// <summary>
    /// The class is bound to one instance of the type by its node id; its methods call the type's
    /// method declarations on that instance.
    /// </summary>
    public string GenerateForObjectType(OpcTypeNodeInfo objectType)
    {
        // Only variables and methods directly under the type count; child objects are left out,
        // and a type with neither produces null.
        List<OpcNodeInfo> members = objectType.Children().Where(child => child is OpcVariableNodeInfo || child is OpcMethodNodeInfo).ToList();
        if (members.Count == 0)
        {
            return null;
        }
        string name = ToIdentifier(objectType.Name.Value);
        StringBuilder code = new StringBuilder();
        AppendComment(code, "", objectType.Name.Value + " (" + objectType.NodeId + ")");
        code.AppendLine("public class " + name);
        code.AppendLine("{");
        // The generated class keeps the id as a string, and each generated method parses it again
        // on every call.
        code.AppendLine("    public " + name + "(OpcClient client, string nodeId)");
        code.AppendLine("    {");
        code.AppendLine("        Client = client;");
        code.AppendLine("        NodeId = nodeId;");
        code.AppendLine("    }");
        code.AppendLine();
        code.AppendLine("    public OpcClient Client { get; }");
        code.AppendLine();
        code.AppendLine("    public string NodeId { get; }");
        foreach (OpcNodeInfo member in members)
        {
            code.AppendLine();
            OpcVariableNodeInfo variable = member as OpcVariableNodeInfo;
            if (variable != null)
            {
                AppendComment(code, "    ", variable.Description);
                code.AppendLine("    public " + GetTypeName(variable.DataTypeId, variable.ValueRank) + " " + ToIdentifier(variable.Name.Value) + " { get; set; }");
            }
            else
            {
                // No client parameter is added here, because the generated methods use the
                // instance's Client and NodeId properties.
                AppendMethod(code, "    ", (OpcMethodNodeInfo)member, "public ", null, "Client", "OpcNodeId.Parse(NodeId)");
            }
        }
        code.AppendLine("}");
        return code.ToString();
    }

    /// <summary>
    /// Returns null without an owner, since a method call needs the id of the object it is called
    /// on; that id is baked into the code as a string literal.
    /// </summary>
    public string GenerateForMethod(OpcNodeInfo owner, OpcMethodNodeInfo method)
    {
        if (owner == null)
        {
            return null;
        }
        StringBuilder code = new StringBuilder();
        AppendMethod(code, "", method, "public static ", "OpcClient client", "client", "OpcNodeId.Parse(" + ToLiteral(owner.NodeId.ToString()) + ")");
        return code.ToString();
    }

    /// <summary>
    /// Data types are written from the type system, with their fields; type items of a data type
    /// that the type system does not know are written without a definition.
    /// </summary>
    public void SaveAsOpcNodeSet(string fileName)
    {
        // Data types come first, then the remaining items in the order the walk found them.
        List<XElement> nodes = new List<XElement>();
        foreach (OpcDataTypeInfo type in GetOwnDataTypes())
        {
            // The base type is linked by a reverse HasSubtype reference; a type without a base
            // gets no reference, because CreateReference returns null.
            XElement node = CreateNode("UADataType", type.TypeId, type.Name.Value, null, null, CreateReference("HasSubtype", type.BaseTypeId, false));
            // The definition's name carries the namespace prefix, so a type "Mode" in namespace 2
            // gives "2:Mode".
            XElement definition = new XElement(NodeSetNamespace + "Definition", new XAttribute("Name", GetBrowseName(type.TypeId, type.Name.Value)));
            foreach (OpcDataFieldInfo field in type.Fields)
            {
                XElement element = new XElement(NodeSetNamespace + "Field", new XAttribute("Name", field.Name));
                if (type.IsEnum)
                {
                    element.Add(new XAttribute("Value", field.Value));
                }
                else
                {
                    element.Add(new XAttribute("DataType", field.DataTypeId));
                    // A ValueRank of -1, a scalar, is left out, so only array fields carry the
                    // attribute.
                    if (field.ValueRank != -1)
                    {
                        element.Add(new XAttribute("ValueRank", field.ValueRank));
                    }
                }
                if (field.Description != null)
                {
                    element.Add(new XElement(NodeSetNamespace + "Description", field.Description));
                }
                definition.Add(element);
            }
            node.Add(definition);
            nodes.Add(node);
        }
        foreach (TypeItem item in GetOtherItems())
        {
            nodes.AddRange(CreateNodes(item));
        }
        // The highest namespace index among the exported nodes, or 0 when there are none; with
        // types in namespace 2 and items in namespace 3 this gives 3, and URIs are written for
        // indexes 1, 2 and 3 so every index keeps its position in the list.
        int namespaceCount = GetOwnDataTypes().Select(type => type.TypeId.NamespaceIndex).Concat(m_items.Select(item => item.Node.NodeId.NamespaceIndex)).DefaultIfEmpty(0).Max();
        // The aliases let references name their type as HasSubtype and the like instead of a
        // numeric id; CreateReference writes exactly these five names, so a new reference type
        // needs an alias here as well.
        XElement nodeSet = new XElement(NodeSetNamespace + "UANodeSet",
            new XElement(NodeSetNamespace + "NamespaceUris", Enumerable.Range(1, namespaceCount).Select(index => new XElement(NodeSetNamespace + "Uri", GetNamespaceUri(index)))),
            new XElement(NodeSetNamespace + "Aliases",
                new XElement(NodeSetNamespace + "Alias", new XAttribute("Alias", "HasModellingRule"), "i=37"),
                new XElement(NodeSetNamespace + "Alias", new XAttribute("Alias", "HasTypeDefinition"), "i=40"),
                new XElement(NodeSetNamespace + "Alias", new XAttribute("Alias", "HasSubtype"), "i=45"),
                new XElement(NodeSetNamespace + "Alias", new XAttribute("Alias", "HasProperty"), "i=46"),
                new XElement(NodeSetNamespace + "Alias", new XAttribute("Alias", "HasComponent"), "i=47")),
            nodes);
        // The origin comment is set by m_source, so a converted node set is not described as
        // coming from a server.
        string origin = (m_source == NodeSetSource.ClientServer ? "Exported from the server " : "Converted from the node set ") + m_name;
        // XDocument.Save overwrites any file that already exists at that name.
        new XDocument(new XDeclaration("1.0", "utf-8", null), new XComment(origin), nodeSet).Save(fileName);
    }

    /// <summary>
    /// One row per data type and its fields, then one per type item; the parent column holds the
    /// base type of a type and the owner of a child.
    /// </summary>
    public void SaveAsSpreadsheet(string fileName)
    {
        // Every row has six cells in the header's order; a null cell comes out empty.
        StringBuilder rows = new StringBuilder();
        AppendRow(rows, "NodeId", "BrowseName", "Kind", "DataType", "Parent", "Value");
        foreach (OpcDataTypeInfo type in GetOwnDataTypes())
        {
            // A data type row leaves DataType empty and puts the base type id under Parent.
            AppendRow(rows, type.TypeId, type.Name.Value, OpcNodeCategory.DataType, null, type.BaseTypeId, null);
            foreach (OpcDataFieldInfo field in type.Fields)
            {
                if (type.IsEnum)
                {
                    // Enumeration values and fields have no node id of their own, so their NodeId
                    // cell is empty and Parent holds the owning type's id.
                    AppendRow(rows, null, field.Name, "EnumValue", null, type.TypeId, field.Value);
                }
                else
                {
                    AppendRow(rows, null, field.Name, "Field", field.DataTypeId, type.TypeId, null);
                }
            }
        }
        foreach (TypeItem item in GetOtherItems())
        {
            OpcVariableNodeInfo variable = item.Node as OpcVariableNodeInfo;
            OpcTypeNodeInfo type = item.Node as OpcTypeNodeInfo;
            // A declaration's Parent is its owner; a type has no owner, so its base type is used
            // instead, and DataType is filled only for variables.
            AppendRow(rows, item.Node.NodeId, item.Node.Name.Value, item.Node.Category, variable?.DataTypeId, item.ParentId ?? type?.BaseTypeId, null);
        }
        // Encoding.UTF8 writes a byte order mark at the start of the file.
        File.WriteAllText(fileName, rows.ToString(), Encoding.UTF8);
    }

    /// <summary>
    /// Neither source gives its namespace table, so the URIs are made from the name. A node set's
    /// name is a URI already (its model's, else its first namespace's) and is kept as it is.
    /// </summary>
    private string GetNamespaceUri(int index)
    {
        // "urn:plant:line" is a well-formed absolute URI and is kept; "My Server" becomes
        // "urn:My%20Server", and index 2 then gives "urn:My%20Server:2".
        string uri = Uri.IsWellFormedUriString(m_name, UriKind.Absolute) ? m_name : "urn:" + Uri.EscapeDataString(m_name);
        return index == 1 ? uri : uri + ":" + index;
    }

    private IEnumerable<OpcDataTypeInfo> GetOwnDataTypes()
    {
        // The standard's own types (namespace 0) are known to every reader and are not exported.
        return m_typeSystem.GetTypes().Where(type => type.TypeId.NamespaceIndex != 0);
    }

    /// <summary>
    /// The type items other than the data types, which are written from the type system.
    /// </summary>
    private IEnumerable<TypeItem> GetOtherItems()
    {
        // Ids of the data types the type system writes, so an item with the same id is not written
        // a second time.
        HashSet<OpcNodeId> dataTypes = new HashSet<OpcNodeId>(GetOwnDataTypes().Select(type => type.TypeId));
        return m_items.Where(item => !dataTypes.Contains(item.Node.NodeId));
    }

    /// <summary>
    /// A type gets a reverse HasSubtype reference to its base; a declaration gets forward
    /// HasTypeDefinition and HasModellingRule references and a reverse HasProperty or HasComponent
    /// reference to its owner.
    /// </summary>
    private IEnumerable<XElement> CreateNodes(TypeItem item)
    {
        OpcNodeInfo node = item.Node;
        List<XElement> references = new List<XElement>();
        OpcTypeNodeInfo type = node as OpcTypeNodeInfo;
        if (type != null)
        {
            references.Add(CreateReference("HasSubtype", type.BaseTypeId, false));
        }
        else
        {
            references.Add(CreateReference("HasTypeDefinition", node.TypeDefinitionId, true));
            references.Add(CreateReference("HasModellingRule", new OpcNodeId(78), true));
            references.Add(CreateReference(node.IsProperty ? "HasProperty" : "HasComponent", item.ParentId, false));
        }
        // Every item whose owner is this node gets a forward reference from it; all items are
        // scanned for each node, so the cost grows with the square of the item count.
        foreach (TypeItem child in m_items.Where(other => other.ParentId != null && other.ParentId.Equals(node.NodeId)))
        {
            references.Add(CreateReference(child.Node.IsProperty ? "HasProperty" : "HasComponent", child.Node.NodeId, true));
        }
        List<XElement> nodes = new List<XElement>();
        OpcMethodNodeInfo method = node as OpcMethodNodeInfo;
        if (method != null)
        {
            // CreateArguments adds the method's HasProperty references to the list, so it has to
            // run before the method element is built from that list below.
            nodes.Add(CreateArguments(method, "InputArguments", method.GetInputArguments(), references));
            nodes.Add(CreateArguments(method, "OutputArguments", method.GetOutputArguments(), references));
        }
        XElement element = CreateNode(GetElementName(node.Category), node.NodeId, node.Name.Value, item.ParentId, node.Description, references.ToArray());
        OpcVariableNodeInfo variable = node as OpcVariableNodeInfo;
        if (variable != null)
        {
            // Without a DataType attribute a reader takes BaseDataType, the standard's default.
            element.Add(variable.DataTypeId == null ? null : new XAttribute("DataType", variable.DataTypeId), new XAttribute("ValueRank", variable.ValueRank), new XAttribute("AccessLevel", (byte)variable.AccessLevel));
            if (variable.IsHistorizing)
            {
                element.Add(new XAttribute("Historizing", "true"));
            }
        }
        if (type != null && type.IsAbstract)
        {
            element.Add(new XAttribute("IsAbstract", "true"));
        }
        // The item's own element goes first, ahead of its argument variables.
        nodes.Insert(0, element);
        // Drops the null that CreateArguments returns for an empty argument list.
        return nodes.Where(n => n != null);
    }

    /// <summary>
    /// The arguments variable keeps the id of the method's own child, the property the arguments
    /// were read from.
    /// </summary>
    private static XElement CreateArguments(OpcMethodNodeInfo method, string name, OpcArgumentInfo[] arguments, List<XElement> methodReferences)
    {
        // With no arguments there is neither a variable nor a reference from the method.
        if (arguments.Length == 0)
        {
            return null;
        }
        // First throws InvalidOperationException when no child of the method has this browse name.
        OpcNodeId id = method.Children().First(other => other.Name.Value == name).NodeId;
        // The method points forward to the argument variable, and the variable below points back,
        // so both ends of the link are written.
        methodReferences.Add(CreateReference("HasProperty", id, true));
        XElement node = CreateNode("UAVariable", id, name, method.NodeId, null,
            CreateReference("HasTypeDefinition", new OpcNodeId(68), true),
            CreateReference("HasProperty", method.NodeId, false));
        // The standard's argument properties have a browse name of namespace 0; their values are
        // Argument (i=296) structures, each an extension object with the Argument encoding (i=297).
        node.SetAttributeValue("BrowseName", name);
        // A one-dimensional array whose length is the argument count; three arguments give
        // ArrayDimensions "3".
        node.Add(new XAttribute("DataType", "i=296"), new XAttribute("ValueRank", 1), new XAttribute("ArrayDimensions", arguments.Length));
        // A null Description element is skipped by XElement, so arguments without a description
        // get no Description element.
        node.Add(new XElement(NodeSetNamespace + "Value", new XElement(TypesNamespace + "ListOfExtensionObject", arguments.Select(argument =>
            new XElement(TypesNamespace + "ExtensionObject",
                new XElement(TypesNamespace + "TypeId", new XElement(TypesNamespace + "Identifier", "i=297")),
                new XElement(TypesNamespace + "Body", new XElement(TypesNamespace + "Argument",
                    new XElement(TypesNamespace + "Name", argument.Name),
                    new XElement(TypesNamespace + "DataType", new XElement(TypesNamespace + "Identifier", argument.DataTypeId)),
                    new XElement(TypesNamespace + "ValueRank", argument.ValueRank),
                    new XElement(TypesNamespace + "ArrayDimensions"),
                    argument.Description == null ? null : new XElement(TypesNamespace + "Description", new XElement(TypesNamespace + "Text", argument.Description)))))))));
        return node;
    }

    private static XElement CreateNode(string elementName, OpcNodeId nodeId, string name, OpcNodeId parentId, string description, params XElement[] references)
    {
        // References is always written, even when empty; null references are dropped by the filter
        // below.
        XElement node = new XElement(NodeSetNamespace + elementName,
            new XAttribute("NodeId", nodeId),
            new XAttribute("BrowseName", GetBrowseName(nodeId, name)),
            new XElement(NodeSetNamespace + "DisplayName", name));
        if (parentId != null)
        {
            node.Add(new XAttribute("ParentNodeId", parentId));
        }
        if (description != null)
        {
            node.Add(new XElement(NodeSetNamespace + "Description", description));
        }
        node.Add(new XElement(NodeSetNamespace + "References", references.Where(reference => reference != null)));
        return node;
    }

    /// <summary>
    /// Returns null for a missing target so callers can pass the result on without a check;
    /// CreateNode filters it out.
    /// </summary>
    private static XElement CreateReference(string referenceType, OpcNodeId target, bool isForward)
    {
        if (target == null)
        {
            return null;
        }
        XElement reference = new XElement(NodeSetNamespace + "Reference", new XAttribute("ReferenceType", referenceType), target.ToString());
        if (!isForward)
        {
            // Only reverse references get the attribute; a reference without it counts as forward.
            reference.Add(new XAttribute("IsForward", "false"));
        }
        return reference;
    }

    /// <summary>
    /// Every category not listed, Object included, is written as UAObject.
    /// </summary>
    private static string GetElementName(OpcNodeCategory category)
    {
        switch (category)
        {
            case OpcNodeCategory.DataType:
                return "UADataType";
            case OpcNodeCategory.ObjectType:
                return "UAObjectType";
            case OpcNodeCategory.VariableType:
                return "UAVariableType";
            case OpcNodeCategory.Variable:
                return "UAVariable";
            case OpcNodeCategory.Method:
                return "UAMethod";
            default:
                return "UAObject";
        }
    }

    private static string GetBrowseName(OpcNodeId nodeId, string name)
    {
        // "Pump" in namespace 2 gives "2:Pump"; in namespace 0 it stays "Pump".
        return nodeId.NamespaceIndex == 0 ? name : nodeId.NamespaceIndex + ":" + name;
    }

    private static void AppendRow(StringBuilder rows, params object[] cells)
    {
        rows.AppendLine(string.Join(",", cells.Select(cell =>
        {
            // Cells are written with their ToString text, so node ids and categories appear as
            // they print.
            string text = Convert.ToString(cell) ?? "";
            // A cell holding a comma, quote or line break is quoted and its quotes are doubled, so
            // He said "hi" becomes "He said ""hi""".
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        })));
    }

    /// <summary>
    /// The inputs are parameters, the outputs out parameters, all typed as their values travel on the
    /// wire (an enumeration as int, a structure as object[] of its field values).
    /// </summary>
    private static void AppendMethod(StringBuilder code, string indent, OpcMethodNodeInfo method, string modifiers, string clientParameter, string client, string ownerId)
    {
        // Holds the generated method's local "outputs" and the client name, so a parameter never
        // hides either; an input named Outputs becomes "outputs2".
        HashSet<string> used = new HashSet<string> { "outputs", client };
        List<string> parameters = new List<string>();
        if (clientParameter != null)
        {
            parameters.Add(clientParameter);
        }
        List<string> inputs = new List<string>();
        foreach (OpcArgumentInfo argument in method.GetInputArguments())
        {
            string name = ToParameterName(argument.Name, used);
            inputs.Add(name);
            parameters.Add(GetTypeName(argument.DataType, argument.ValueRank) + " " + name);
        }
        List<string> outputs = new List<string>();
        foreach (OpcArgumentInfo argument in method.GetOutputArguments())
        {
            string type = GetTypeName(argument.DataType, argument.ValueRank);
            string name = ToParameterName(argument.Name, used);
            parameters.Add("out " + type + " " + name);
            // outputs.Count is read before the add, so the first output reads outputs[0], the
            // second outputs[1]; every type other than object is cast.
            outputs.Add(name + " = " + (type == "object" ? "" : "(" + type + ")") + "outputs[" + outputs.Count + "];");
        }
        AppendComment(code, indent, "Calls " + method.Name.Value + " (" + method.NodeId + ").");
        code.AppendLine(indent + modifiers + "void " + ToIdentifier(method.Name.Value) + "(" + string.Join(", ", parameters) + ")");
        code.AppendLine(indent + "{");
        // The arguments are the owner id, the method id as a parsed literal, then the inputs in
        // declaration order.
        string call = client + ".CallMethod(" + string.Join(", ", new[] { ownerId, "OpcNodeId.Parse(" + ToLiteral(method.NodeId.ToString()) + ")" }.Concat(inputs)) + ");";
        // When there are no outputs the call's result is not stored.
        code.AppendLine(indent + "    " + (outputs.Count == 0 ? call : "object[] outputs = " + call));
        foreach (string output in outputs)
        {
            code.AppendLine(indent + "    " + output);
        }
        code.AppendLine(indent + "}");
    }

    private static void AppendComment(StringBuilder code, string indent, string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            code.AppendLine(indent + "// " + text.Replace("\r", "").Replace("\n", " "));
        }
    }

    /// <summary>
    /// A subtype of a built-in type (such as Duration of Double) takes the built-in type's name;
    /// a type that is neither known nor built-in is object.
    /// </summary>
    private string GetTypeName(OpcNodeId dataTypeId, int valueRank)
    {
        string name = "object";
        // Walks up the base types until it reaches a built-in type of namespace 0, a non-built-in
        // enumeration or structure, or a type the type system does not know; a custom enumeration
        // in namespace 2 with ValueRank 1 gives "Mode[]".
        for (OpcNodeId id = dataTypeId; id != null; )
        {
            // Ids with a string value are skipped here, since Convert.ToInt64 cannot read them as
            // numbers; they are looked up in the type system instead.
            if (id.NamespaceIndex == 0 && !(id.Value is string) && Convert.ToInt64(id.Value) <= (long)OpcDataType.Enumeration)
            {
                // -1 stops the inner call from adding [], so the rank is applied once, at the end.
                name = GetTypeName((OpcDataType)Convert.ToInt32(id.Value), -1);
                break;
            }
            OpcDataTypeInfo type = m_typeSystem.GetType(id);
            if (type == null)
            {
                break;
            }
            if (!type.IsBuiltIn && (type.IsEnum || type.IsStructure))
            {
                name = ToIdentifier(type.Name.Value);
                break;
            }
            id = type.BaseTypeId;
        }
        // Any rank of 0 or more gives a single [], so a two-dimensional int field is still "int[]"
        // and a ByteString array becomes "byte[][]".
        return valueRank >= 0 ? name + "[]" : name;
    }

    private static string GetTypeName(OpcDataType dataType, int valueRank)
    {
        string name;
        switch (dataType)
        {
            case OpcDataType.Boolean: name = "bool"; break;
            case OpcDataType.SByte: name = "sbyte"; break;
            case OpcDataType.Byte: name = "byte"; break;
            case OpcDataType.Int16: name = "short"; break;
            case OpcDataType.UInt16: name = "ushort"; break;
            case OpcDataType.Int32: name = "int"; break;
            case OpcDataType.UInt32: name = "uint"; break;
            case OpcDataType.Int64: name = "long"; break;
            case OpcDataType.UInt64: name = "ulong"; break;
            case OpcDataType.Float: name = "float"; break;
            case OpcDataType.Double: name = "double"; break;
            case OpcDataType.String: name = "string"; break;
            case OpcDataType.DateTime: name = "DateTime"; break;
            case OpcDataType.Guid: name = "Guid"; break;
            case OpcDataType.ByteString: name = "byte[]"; break;
            case OpcDataType.Enumeration: name = "int"; break;
            case OpcDataType.ExtensionObject: name = "object[]"; break;
            default: name = "object"; break;
        }
        return valueRank >= 0 ? name + "[]" : name;
    }

    private static string ToParameterName(string name, HashSet<string> used)
    {
        // The first letter is lowered, so "Speed" becomes "speed"; a missing name becomes "value".
        string identifier = ToIdentifier(string.IsNullOrEmpty(name) ? "value" : char.ToLowerInvariant(name[0]) + name.Substring(1));
        string unique = identifier;
        // Duplicates are numbered from 2: two arguments named Value give "value" and "value2".
        for (int i = 2; !used.Add(unique); i++)
        {
            unique = identifier + i;
        }
        return unique;
    }

    private static string ToIdentifier(string name)
    {
        StringBuilder identifier = new StringBuilder();
        // Every character that is not a letter or digit becomes an underscore; a null name gives
        // an empty identifier.
        foreach (char c in name ?? "")
        {
            identifier.Append(char.IsLetterOrDigit(c) ? c : '_');
        }
        // An empty result or one starting with a digit is prefixed, so "3-Phase" becomes
        // "_3_Phase" and null becomes "_".
        if (identifier.Length == 0 || char.IsDigit(identifier[0]))
        {
            identifier.Insert(0, '_');
        }
        return CSharp.CreateEscapedIdentifier(identifier.ToString());
    }

    private static string ToLiteral(string text)
    {
        // Only backslashes and quotes are escaped, so ns=2;s=A"B becomes "ns=2;s=A\"B".
        return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }

    /// <summary>
    /// A node under the Types folder that a full export writes: a data type, object type or
    /// variable type, or a variable, object or method declared in an object or variable type.
    /// </summary>
    internal sealed class TypeItem
    {
        /// <summary>
        /// Only GetAll creates items, so every item comes from a walk of the Types folder.
        /// </summary>
        private TypeItem(OpcNodeInfo node, OpcNodeId parentId)
        {
            Node = node;
            ParentId = parentId;
        }

        public OpcNodeInfo Node { get; }

        /// <summary>
        /// The type or instance declaration that holds the node; null for a type.
        /// </summary>
        public OpcNodeId ParentId { get; }

        /// <summary>
        /// Browses the server's Types folder and collects the items below it.
        /// </summary>
        public static IEnumerable<TypeItem> GetAll(OpcClient client)
        {
            return GetAll(client.BrowseNode(OpcObjectTypes.TypesFolder));
        }

        /// <summary>
        /// Walks the Types folder of a loaded node set, the same way as for a server.
        /// </summary>
        public static IEnumerable<TypeItem> GetAll(OpcNodeSet nodeSet)
        {
            return GetAll(nodeSet.BrowseNode(OpcObjectTypes.TypesFolder));
        }

        /// <summary>
        /// A missing Types folder gives an empty sequence.
        /// </summary>
        private static IEnumerable<TypeItem> GetAll(OpcNodeInfo typesFolder)
        {
            List<TypeItem> items = new List<TypeItem>();
            if (typesFolder != null)
            {
                // One visited set serves the whole walk, so a node reached by several paths is
                // recorded once, with the owner of the first path, and cycles end.
                AddChildren(typesFolder, null, items, new HashSet<OpcNodeId>());
            }
            // The standard's types are walked only to reach the subtypes in other namespaces.
            return items.Where(item => item.Node.NodeId.NamespaceIndex != 0);
        }

        /// <summary>
        /// owner is the type or declaration whose children are declarations; it is null in folders
        /// and in data types, whose fields come from the type system and whose subtypes alone are
        /// walked.
        /// </summary>
        private static void AddChildren(OpcNodeInfo node, OpcNodeId owner, List<TypeItem> items, HashSet<OpcNodeId> visited)
        {
            foreach (OpcNodeInfo child in node.Children())
            {
                if (!visited.Add(child.NodeId))
                {
                    continue;
                }
                if (child is OpcTypeNodeInfo)
                {
                    items.Add(new TypeItem(child, null));
                    // A data type passes no owner, so of its children only its subtypes are
                    // recorded; any other type becomes the owner of its declarations.
                    AddChildren(child, child.Category == OpcNodeCategory.DataType ? null : child.NodeId, items, visited);
                }
                else if (owner != null)
                {
                    items.Add(new TypeItem(child, owner));
                    // A method's argument properties are written from its arguments.
                    if (!(child is OpcMethodNodeInfo))
                    {
                        // A declaration is the owner of its own children, so nested declarations
                        // point to it instead of to the type.
                        AddChildren(child, child.NodeId, items, visited);
                    }
                }
                else if (child.Category == OpcNodeCategory.Object)
                {
                    // Objects such as folders are walked without an owner; any other node outside
                    // a type is neither recorded nor walked.
                    AddChildren(child, null, items, visited);
                }
            }
        }
    }
}
