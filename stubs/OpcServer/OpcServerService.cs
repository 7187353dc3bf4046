// Stand-in for the OPC UA server the program talks to (stubs/OpcServer): the service the client
// calls over remoting. It keeps the address space's values, applies writes by access level and
// type, runs methods through their handlers, records the history of historizing variables and
// serves file nodes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Opc.UaFx;
using Opc.UaFx.Client;
using Opc.UaFx.StandIn;

internal sealed class OpcServerService : MarshalByRefObject, IOpcServerService
{
    // One hour of values at one change a second.
    private const int MaxHistory = 3600;

    private readonly AddressSpace space;
    private readonly string name;
    private readonly X509Certificate2 certificate;
    private readonly Dictionary<OpcNodeId, Func<object[], object[]>> methods = new Dictionary<OpcNodeId, Func<object[], object[]>>();
    private readonly Dictionary<OpcNodeId, List<OpcValue>> history = new Dictionary<OpcNodeId, List<OpcValue>>();
    private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

    public OpcServerService(AddressSpace space, string name, X509Certificate2 certificate)
    {
        this.space = space;
        this.name = name;
        this.certificate = certificate;
    }

    // The service lives as long as the server process, not for a remoting lease.
    public override object InitializeLifetimeService()
    {
        return null;
    }

    public void AddMethod(OpcNodeId methodId, Func<object[], object[]> handler)
    {
        methods.Add(methodId, handler);
    }

    // Sets a variable's value as the machine measured it, stamped now, and records it when the
    // variable is historizing.
    public void SetValue(OpcNodeId nodeId, object value)
    {
        lock (space)
        {
            UaNode node = space.Find(nodeId);
            node.Value = value;
            node.SourceTimestamp = DateTime.UtcNow;
            if (node.Historizing)
            {
                List<OpcValue> values;
                if (!history.TryGetValue(nodeId, out values))
                {
                    history[nodeId] = values = new List<OpcValue>();
                }
                values.Add(new OpcValue(value, new OpcStatus(OpcStatusCode.Good), node.SourceTimestamp, node.SourceTimestamp));
                if (values.Count > MaxHistory)
                {
                    values.RemoveAt(0);
                }
            }
        }
    }

    public string GetServerName()
    {
        return name;
    }

    public byte[] GetCertificate()
    {
        return certificate.RawData;
    }

    // Anonymous and user-name sessions are both accepted.
    public string ActivateSession(string sessionName, string userName)
    {
        string sessionId = Guid.NewGuid().ToString("N");
        lock (sessions)
        {
            sessions[sessionId] = sessionName;
        }
        Console.WriteLine("Session {0} \"{1}\" opened ({2}).", sessionId, sessionName, userName ?? "anonymous");
        return sessionId;
    }

    public void CloseSession(string sessionId)
    {
        lock (sessions)
        {
            sessions.Remove(sessionId);
        }
        Console.WriteLine("Session {0} closed.", sessionId);
    }

    public NodeRecord GetNode(OpcNodeId nodeId)
    {
        lock (space)
        {
            return space.GetNode(nodeId);
        }
    }

    public NodeRecord[] Browse(OpcNodeId nodeId)
    {
        lock (space)
        {
            return space.Browse(nodeId);
        }
    }

    public OpcValue[] Read(OpcNodeId[] nodeIds, OpcAttribute[] attributes)
    {
        lock (space)
        {
            return nodeIds.Select((id, i) => ReadAttribute(space.Find(id), attributes[i])).ToArray();
        }
    }

    public OpcStatus[] Write(OpcNodeId[] nodeIds, object[] values)
    {
        lock (space)
        {
            return nodeIds.Select((id, i) => WriteValue(space.Find(id), values[i])).ToArray();
        }
    }

    public object[] Call(OpcNodeId objectId, OpcNodeId methodId, object[] inputArguments)
    {
        OpcArgumentInfo[] arguments;
        lock (space)
        {
            UaNode owner = space.Find(objectId);
            NodeRecord method = space.GetNode(methodId);
            if (owner == null || method == null || method.Category != OpcNodeCategory.Method)
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.BadNodeIdUnknown), "No such method: " + methodId);
            }
            // Only a forward reference named exactly HasComponent counts. The OPC UA Call service
            // also accepts a method reached through a subtype of HasComponent, such as
            // HasOrderedComponent, which this stub rejects.
            if (!owner.References.Any(r => r.IsForward && r.ReferenceType == "HasComponent" && r.Target == methodId))
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "The method " + methodId + " is not a component of " + objectId);
            }
            arguments = method.InputArguments;
            if (inputArguments.Length != arguments.Length)
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "The method " + methodId + " takes " + arguments.Length + " input arguments, not " + inputArguments.Length);
            }
            for (int i = 0; i < arguments.Length; i++)
            {
                if (!IsOfType(inputArguments[i], arguments[i].DataTypeId, arguments[i].ValueRank))
                {
                    throw new OpcException(new OpcStatus(OpcStatusCode.BadTypeMismatch), "The input argument " + arguments[i].Name + " is not of its type " + arguments[i].DataTypeId);
                }
            }
        }
        Func<object[], object[]> handler;
        if (!methods.TryGetValue(methodId, out handler))
        {
            throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "The method " + methodId + " is not implemented by this server");
        }
        return handler(inputArguments);
    }

    public OpcValue[] ReadHistory(OpcNodeId nodeId, DateTime? start, DateTime? end)
    {
        lock (space)
        {
            List<OpcValue> values;
            if (!history.TryGetValue(nodeId, out values))
            {
                return new OpcValue[0];
            }
            return values.Where(v => (start == null || v.SourceTimestamp >= start) && (end == null || v.SourceTimestamp <= end)).ToArray();
        }
    }

    public byte[] ReadFile(OpcNodeId fileId)
    {
        lock (space)
        {
            UaNode node = space.Find(fileId);
            if (node?.FileContent == null)
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.BadNodeIdUnknown), "Not a file node: " + fileId);
            }
            return node.FileContent;
        }
    }

    public OpcDataTypeInfo[] GetDataTypes()
    {
        lock (space)
        {
            return space.GetDataTypes();
        }
    }

    private OpcValue ReadAttribute(UaNode node, OpcAttribute attribute)
    {
        DateTime now = DateTime.UtcNow;
        if (node == null)
        {
            return new OpcValue(null, new OpcStatus(OpcStatusCode.BadNodeIdUnknown), null, now);
        }
        bool hasValue = node.Category == OpcNodeCategory.Variable || node.Category == OpcNodeCategory.VariableType;
        bool isVariable = node.Category == OpcNodeCategory.Variable;
        object value;
        switch (attribute)
        {
            case OpcAttribute.NodeId: value = node.NodeId; break;
            case OpcAttribute.NodeClass: value = node.Category; break;
            case OpcAttribute.BrowseName: value = node.BrowseName; break;
            case OpcAttribute.DisplayName: value = node.DisplayName; break;
            case OpcAttribute.Description: value = node.Description; break;
            case OpcAttribute.Value when hasValue:
                return (node.AccessLevel & OpcAccessLevel.CurrentRead) == 0
                    ? new OpcValue(null, new OpcStatus(OpcStatusCode.BadNotReadable), null, now)
                    : new OpcValue(node.Value, new OpcStatus(OpcStatusCode.Good), node.SourceTimestamp, now);
            case OpcAttribute.DataType when hasValue: value = node.DataTypeId; break;
            case OpcAttribute.ValueRank when hasValue: value = node.ValueRank; break;
            // Zero lengths: the dimensions' lengths are not fixed.
            case OpcAttribute.ArrayDimensions when hasValue: value = node.ValueRank > 0 ? new uint[node.ValueRank] : null; break;
            case OpcAttribute.AccessLevel when isVariable:
            case OpcAttribute.UserAccessLevel when isVariable: value = node.AccessLevel; break;
            case OpcAttribute.Historizing when isVariable: value = node.Historizing; break;
            // Executable is always true here, and UserExecutable falls to the default case. OPC UA
            // gives every Method node both attributes, with the server's own values.
            case OpcAttribute.Executable when node.Category == OpcNodeCategory.Method: value = true; break;
            // In this stub IsAbstract, EventNotifier and every other attribute not listed above
            // give BadAttributeIdInvalid. OPC UA requires IsAbstract on every type node and
            // EventNotifier on every Object, and a server returns them.
            default: return new OpcValue(null, new OpcStatus(OpcStatusCode.BadAttributeIdInvalid), null, now);
        }
        return new OpcValue(value, new OpcStatus(OpcStatusCode.Good), null, now);
    }

    private OpcStatus WriteValue(UaNode node, object value)
    {
        if (node == null)
        {
            return new OpcStatus(OpcStatusCode.BadNodeIdUnknown);
        }
        if (node.Category != OpcNodeCategory.Variable || (node.AccessLevel & OpcAccessLevel.CurrentWrite) == 0)
        {
            return new OpcStatus(OpcStatusCode.BadNotWritable);
        }
        if (!IsOfType(value, node.DataTypeId, node.ValueRank))
        {
            return new OpcStatus(OpcStatusCode.BadTypeMismatch, "Expected a value of " + node.DataTypeId + (node.ValueRank >= 1 ? "[]" : string.Empty) + ", got " + (value?.GetType().Name ?? "null"));
        }
        SetValue(node.NodeId, value);
        return new OpcStatus(OpcStatusCode.Good);
    }

    // Values travel as their .NET types: a built-in type as its own, an enumeration as a defined
    // int value, a structure as object[] of its field values, an array as a typed .NET array.
    private bool IsOfType(object value, OpcNodeId dataTypeId, int valueRank)
    {
        OpcDataType type = space.GetBuiltInType(dataTypeId);
        Type clrType = BuiltInTypes.GetClrType(type);
        if (valueRank >= 1)
        {
            Array array = value as Array;
            Type elementType = array?.GetType().GetElementType();
            return array != null && array.Rank == 1
                && (type == OpcDataType.Variant || elementType == clrType || type == OpcDataType.ExtensionObject && elementType == typeof(object))
                && array.Cast<object>().All(item => IsOfType(item, dataTypeId, -1));
        }
        if (value == null || type == OpcDataType.Variant)
        {
            return !clrType.IsValueType;
        }
        List<OpcDataFieldInfo> fields = space.Find(dataTypeId)?.Fields;
        if (type == OpcDataType.Enumeration)
        {
            return value is int && (fields == null || fields.Any(f => f.Value == (int)value));
        }
        if (type == OpcDataType.ExtensionObject)
        {
            object[] fieldValues = value as object[];
            return fieldValues != null && (fields == null || fieldValues.Length == fields.Count
                && fields.Select((f, i) => IsOfType(fieldValues[i], f.DataTypeId, f.ValueRank)).All(ok => ok));
        }
        return value.GetType() == clrType;
    }
}
