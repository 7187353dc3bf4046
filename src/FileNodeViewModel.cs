using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// One node of the watch tree and one row of the values grid. Values arrive on session threads
/// and raise no change event (the grid repaints on a timer instead); only Description does,
/// because WatchSession writes a node when its Description changes.
/// </summary>
internal sealed class FileNodeViewModel : ObservableBase
{
    // Type definitions (OPC UA FolderType and FileType) that give an object node its own category.
    private static readonly OpcNodeId FolderTypeId = new OpcNodeId(61);
    private static readonly OpcNodeId FileTypeId = new OpcNodeId(11575);

    private string description;

    /// <summary>
    /// A holder of other nodes without a node of its own, like the one listing a project's root
    /// items in the grid.
    /// </summary>
    public FileNodeViewModel()
    {
        this.Children = new List<FileNodeViewModel>();
    }

    /// <summary>
    /// An input argument row of a method. It has no node, so the tree skips it, and it starts at
    /// its data type's default value, so a call sends typed inputs even when the user sets none.
    /// </summary>
    public FileNodeViewModel(FileNodeViewModel parent, OpcArgumentInfo argument)
        : this()
    {
        this.Parent = parent;
        this.Name = argument.Name;
        this.description = argument.Description;
        this.Category = WatchNodeCategory.DataVariable;
        this.DataType = (WatchNodeDataType)argument.DataType;
        this.ValueSave = GetDefaultValue(argument.DataType, argument.ValueRank);
    }

    /// <summary>
    /// A browsed node. A variable takes its value, status and timestamps as of the browse; when the
    /// value is an array, each element up to the project's MaxVirtualArrayItems becomes a virtual
    /// child that shares the variable's node, so reading or monitoring the variable updates the
    /// elements too, and writing an element writes the whole array (WatchSession.UpdateNode,
    /// WriteItems).
    /// </summary>
    public FileNodeViewModel(WatchProject project, FileNodeViewModel parent, OpcNodeInfo node)
        : this()
    {
        this.Parent = parent;
        this.Node = node;
        this.Name = node.Name.Value;
        this.NodeId = node.NodeId.ToString();
        this.description = node.Description;
        this.Category = GetCategory(node);

        OpcVariableNodeInfo variable = node as OpcVariableNodeInfo;
        if (variable != null)
        {
            this.AccessLevel = variable.AccessLevel;
            // A later read changes only what differs (WatchSession.UpdateNode), so the status
            // must already match the value taken here.
            if (variable.Value != null)
            {
                this.ValueSave = variable.Value.Value;
                this.StatusCode = variable.Value.Status.Code;
                this.StatusDescription = GetStatusDescription(variable.Value.Status);
                this.SourceTimestamp = variable.Value.SourceTimestamp;
                this.ServerTimestamp = variable.Value.ServerTimestamp;
            }

            // A ByteString scalar is a byte[] as well, so the value rank decides what is an array.
            Array array = this.ValueSave as Array;
            if (array != null && variable.ValueRank == 1)
            {
                for (int i = 0; i < array.Length && i < project.MaxVirtualArrayItems; i++)
                {
                    this.Children.Add(new FileNodeViewModel
                    {
                        Parent = this,
                        Node = node,
                        Name = this.Name + "[" + i + "]",
                        NodeId = this.NodeId,
                        Category = this.Category,
                        AccessLevel = this.AccessLevel,
                        IsVirtualArrayNode = true,
                        ParentArrayIndex = new int[] { i },
                        ValueSave = array.GetValue(i),
                        StatusCode = this.StatusCode,
                        StatusDescription = this.StatusDescription,
                        SourceTimestamp = this.SourceTimestamp,
                        ServerTimestamp = this.ServerTimestamp,
                    });
                }
            }
        }
    }

    public FileNodeViewModel Parent { get; private set; }

    public List<FileNodeViewModel> Children { get; }

    /// <summary>
    /// Null for a holder and for a method argument.
    /// </summary>
    public OpcNodeInfo Node { get; private set; }

    public WatchNodeCategory Category { get; set; }

    public OpcAccessLevel AccessLevel { get; set; }

    /// <summary>
    /// The built-in type the value travels as (WatchSession.ReadAttributes); a structure shows as
    /// ExtensionObject and an enumeration as Enumeration.
    /// </summary>
    public WatchNodeDataType DataType { get; set; }

    public string Name { get; private set; }

    public string NodeId { get; private set; }

    /// <summary>
    /// The value as text, as Copy Values puts it on the clipboard.
    /// </summary>
    public string Value => FormatValue(this.ValueSave);

    /// <summary>
    /// The value last read from the server, or set in the model since: the one value of the row.
    /// Write sends it as it is, so setting ValueSave and then writing puts that value on the
    /// server, and the next read or data change replaces it with the server's value.
    /// </summary>
    public object ValueSave { get; set; }

    /// <summary>
    /// What Write and Call send: the same value as ValueSave, typed as the server gave it.
    /// </summary>
    public object RawValue => this.ValueSave;

    public OpcStatusCode StatusCode { get; set; }

    public string StatusDescription { get; set; }

    public DateTime? SourceTimestamp { get; set; }

    public DateTime? ServerTimestamp { get; set; }

    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            if (this.description != value)
            {
                this.description = value;
                this.RaisePropertyChanged("Description");
            }
        }
    }

    public bool IsVirtualArrayNode { get; private set; }

    /// <summary>
    /// The element's index in its variable's array; null for every node that is not an element.
    /// </summary>
    public int[] ParentArrayIndex { get; private set; }

    public bool NodesAlreadyBrowsed { get; set; }

    public bool NodeAttributesAlreadyRead { get; set; }

    public bool TreeViewItemsAlreadyAdded { get; set; }

    public byte[] FileData { get; set; }

    public FileViewMode FileViewMode { get; set; }

    /// <summary>
    /// A node that can have children gets an empty placeholder child, so the tree shows an expand
    /// arrow and the first expand loads the real children (MainWindow.OnTreeBeforeExpand).
    /// Elements, methods (whose arguments are not shown in the tree) and properties without
    /// children get none.
    /// </summary>
    public TreeNode CreateTreeNode()
    {
        TreeNode treeNode = new TreeNode(this.Name);
        treeNode.Tag = this;
        treeNode.ImageIndex = this.GetImageIndex();
        treeNode.SelectedImageIndex = treeNode.ImageIndex;
        if (this.Node != null && !this.IsVirtualArrayNode && this.Category != WatchNodeCategory.Method
            && (this.Category != WatchNodeCategory.Property || this.Children.Count != 0))
        {
            treeNode.Nodes.Add(new TreeNode());
        }
        return treeNode;
    }

    /// <summary>
    /// Empty for no value; the elements of an array (or the fields of a structure) in brackets.
    /// Example: an Int32 array gives "[1, 2, 3]".
    /// </summary>
    public static string FormatValue(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        Array array = value as Array;
        if (array != null)
        {
            return "[" + string.Join(", ", array.Cast<object>().Select(FormatValue)) + "]";
        }
        return Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// A server may send no text of its own; the name of the code then describes the status.
    /// </summary>
    public static string GetStatusDescription(OpcStatus status)
    {
        return status.Description ?? status.Code.ToString();
    }

    private static WatchNodeCategory GetCategory(OpcNodeInfo node)
    {
        if (node.Category == OpcNodeCategory.Method)
        {
            return WatchNodeCategory.Method;
        }
        if (node.Category == OpcNodeCategory.Variable)
        {
            return node.IsProperty ? WatchNodeCategory.Property : WatchNodeCategory.DataVariable;
        }
        if (object.Equals(node.TypeDefinitionId, FolderTypeId))
        {
            return WatchNodeCategory.Folder;
        }
        if (object.Equals(node.TypeDefinitionId, FileTypeId))
        {
            return WatchNodeCategory.File;
        }
        return WatchNodeCategory.Object;
    }

    /// <summary>
    /// Index 0 is the placeholder's image and 8 the project's (MainWindow.AddProject); the
    /// categories take 1 to 7 in declaration order and the type and view nodes, which have no
    /// category of their own, 9 to 13 by node class.
    /// </summary>
    private int GetImageIndex()
    {
        switch (this.Node?.Category)
        {
            case OpcNodeCategory.ObjectType:
                return 9;
            case OpcNodeCategory.VariableType:
                return 10;
            case OpcNodeCategory.DataType:
                return 11;
            case OpcNodeCategory.ReferenceType:
                return 12;
            case OpcNodeCategory.View:
                return 13;
        }
        return 1 + (int)this.Category;
    }

    /// <summary>
    /// The value an argument starts at, of the .NET type its data type travels as; null for a
    /// type with no plain default (a structure, a node id). An array argument starts empty.
    /// </summary>
    private static object GetDefaultValue(OpcDataType dataType, int valueRank)
    {
        object value;
        switch (dataType)
        {
            case OpcDataType.Boolean: value = false; break;
            case OpcDataType.SByte: value = (sbyte)0; break;
            case OpcDataType.Byte: value = (byte)0; break;
            case OpcDataType.Int16: value = (short)0; break;
            case OpcDataType.UInt16: value = (ushort)0; break;
            case OpcDataType.Int32: value = 0; break;
            case OpcDataType.UInt32: value = 0u; break;
            case OpcDataType.Int64: value = 0L; break;
            case OpcDataType.UInt64: value = 0UL; break;
            case OpcDataType.Float: value = 0f; break;
            case OpcDataType.Double: value = 0d; break;
            case OpcDataType.String: value = string.Empty; break;
            case OpcDataType.DateTime: value = DateTime.MinValue; break;
            case OpcDataType.Guid: value = Guid.Empty; break;
            case OpcDataType.ByteString: value = new byte[0]; break;
            // An enumeration value travels as its Int32 value.
            case OpcDataType.Enumeration: value = 0; break;
            default: return null;
        }
        return valueRank >= 1 ? Array.CreateInstance(value.GetType(), 0) : value;
    }
}
