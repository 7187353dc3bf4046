/*
 * Wraps one OPC UA client connection behind a watch tree of FileNodeViewModel rows: it browses the
 * server into rows, reads and writes their values and attributes, calls methods, and keeps a
 * single data-change subscription whose notifications update matching rows. LoadRootItems builds
 * the root list that OnDataChange, WriteItems and the id search walk, so it must run before them.
 * Connecting runs on its own thread, and connect, disconnect, method calls, subscription changes,
 * data-change handling and Description-triggered writes all serialize on one lock that GetSyncRoot
 * exposes. The live flag set through SetActive gates incoming data changes and those writes.
 * ReadItems, ReadAttributes, WriteItems, Disconnect, the connect thread and OnDataChange report
 * failures through the Error event instead of throwing.
 */
using OpcWatch;
using Opc.UaFx;
using Opc.UaFx.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

internal sealed class WatchSession
{
    /// <summary>
    /// The single lock shared by the connect thread, disconnect, method calls, subscriptions and
    /// data-change callbacks; GetSyncRoot hands it out so callers can take the same lock.
    /// </summary>
    private readonly Object _lock = new Object();
    /// <summary>
    /// Volatile because SetActive writes it without the lock while data-change callbacks and
    /// GetActive read it from other threads.
    /// </summary>
    private volatile Boolean _isLive;
    private readonly OpcClient _opcClient;
    /// <summary>
    /// Root rows of the tree; null until LoadRootItems runs, and each call to it replaces the list
    /// instead of clearing it.
    /// </summary>
    private List<FileNodeViewModel> _watchNodes;
    private readonly WatchProject _opcProject;
    /// <summary>
    /// At most one subscription is held at a time; null means nothing is subscribed, and
    /// UnsubscribeAll resets it to null.
    /// </summary>
    private OpcSubscription _opcSubscription;

    /// <summary>
    /// Per-session cache filled by GetDataType, so each data-type id hits the server's type system
    /// only once.
    /// </summary>
    private readonly Dictionary<OpcNodeId, Tuple<OpcDataType, String>> _opcDataTypesCache;

    /// <summary>
    /// Private so outside code can only attach or detach through the Add and Remove methods below.
    /// </summary>
    private event EventHandler<ErrorEventArgs> Error;

    private event EventHandler<ItemsEventArgs> WatchChanged;

    public void AddErrorHandler(EventHandler<ErrorEventArgs> eventHandler)
    {
        Error += eventHandler;
    }

    public void RemoveErrorHandler(EventHandler<ErrorEventArgs> eventHandler)
    {
        Error -= eventHandler;
    }

    public void AddWatchChangedHandler(EventHandler<ItemsEventArgs> eventHandler)
    {
        WatchChanged += eventHandler;
    }

    public void RemoveWatchChangedHandler(EventHandler<ItemsEventArgs> eventHandler)
    {
        WatchChanged -= eventHandler;
    }

    /// <summary>Đăng ký sự kiện khi đang kết nối.</summary>
    public void SubscribeConnecting(EventHandler eventHandler)
    {
        _opcClient.Connecting += eventHandler;
    }

    public void UnsubscribeConnecting(EventHandler eventHandler)
    {
        _opcClient.Connecting -= eventHandler;
    }

    public void SubscribeConnected(EventHandler eventHandler)
    {
        _opcClient.Connected += eventHandler;
    }

    public void UnsubscribeConnected(EventHandler eventHandler)
    {
        _opcClient.Connected -= eventHandler;
    }

    public void SubscribeDisconnecting(EventHandler eventHandler)
    {
        _opcClient.Disconnecting += eventHandler;
    }

    public void UnsubscribeDisconnecting(EventHandler eventHandler)
    {
        _opcClient.Disconnecting -= eventHandler;
    }

    public void SubscribeDisconnected(EventHandler eventHandler)
    {
        _opcClient.Disconnected += eventHandler;
    }

    public void UnsubscribeDisconnected(EventHandler eventHandler)
    {
        _opcClient.Disconnected -= eventHandler;
    }

    /// <summary>Lấy giá trị thể hiện đã kết nối hay chưa.</summary>
    public Boolean GetActive()
    {
        return _isLive;
    }

    /// <summary>
    /// Takes no lock; while false, data changes are ignored and Description changes trigger no
    /// write.
    /// </summary>
    public void SetActive(Boolean value)
    {
        _isLive = value;
    }

    public OpcClient GetClient()
    {
        return _opcClient;
    }

    public List<FileNodeViewModel> GetRootItems()
    {
        return _watchNodes;
    }

    public WatchSession(WatchProject project, OpcClient opcClient)
    {
        // Chỉ định đối tượng dự án
        _opcProject = project;

        // Chỉ định đối tượng kết nối
        _opcClient = opcClient;

        // Khởi tạo
        _opcDataTypesCache = new Dictionary<OpcNodeId, Tuple<OpcDataType, String>>();

        // Là mỗi giá trị mặc định
        _isLive = false;
    }

    /// <summary>
    /// Holding this object blocks the connect thread, method calls, subscription changes and
    /// incoming data changes until it is released.
    /// </summary>
    public Object GetSyncRoot()
    {
        return _lock;
    }

    /// <summary>Kết nối.</summary>
    public void StartConnect()
    {
        // Only a client that never connected, or one that has disconnected, starts a connect.
        if (_opcClient.State == OpcClientState.Disconnected || _opcClient.State == default(OpcClientState))
        {
            // Connect runs on a new thread so the caller does not block; its failures arrive later
            // through the Error event, not as an exception here.
            new Thread(new ThreadStart(OpcConnect)).Start();
        }
    }

    /// <summary>Ngắt kết nối.</summary>
    public void Disconnect()
    {
        // Any other state, such as disconnected or still connecting, makes this call do nothing.
        if (_opcClient.State == OpcClientState.Connected || _opcClient.State == OpcClientState.Reconnected || _opcClient.State == OpcClientState.Reconnecting)
        {
            try
            {
                lock (_lock)
                {
                    _opcClient.Disconnect();
                }
            }
            catch (Exception ex)
            {
                this.OnErrorOccurred(new ErrorEventArgs(ex));
            }
        }
    }

    /// <summary>Gọi một phương thức.</summary>
    public Object[] CallMethod(FileNodeViewModel node)
    {
        // Held for the whole call so it cannot overlap a connect, disconnect or data-change
        // update.
        lock (_lock)
        {
            // One input per child row, in child order; the rows are the argument rows LoadChildren
            // adds to a method node, each carrying its RawValue.
            Object[] inputArguments = new Object[node.Children.Count];
            for (Int32 i = 0; i < node.Children.Count; i++)
            {
                inputArguments[i] = node.Children[i].RawValue;
            }

            // The parent row's node is passed as the object that owns the method, so the method
            // row must have a parent with a node.
            return _opcClient.CallMethod(node.Parent.Node.NodeId, node.Node.NodeId, inputArguments);
        }
    }

    public void LoadRootItems()
    {
        // The old list is dropped first, so if browsing fails the field keeps only the rows added
        // before the failure.
        _watchNodes = new List<FileNodeViewModel>();
        try
        {
            foreach (FileNodeViewModel watchNode in OpcBrowseWatchNodes(null))
            {
                // Only root rows are marked Source; rows added by LoadChildren keep whatever
                // category their constructor gives them.
                watchNode.Category = WatchNodeCategory.Source;

                // Each browsed row is hooked so a change to its Description makes a write while
                // the session is live.
                watchNode.PropertyChanged += new PropertyChangedEventHandler(HandleWatchNodePropertyChange);
                _watchNodes.Add(watchNode);
            }
        }
        catch (Exception ex)
        {
            this.OnErrorOccurred(new ErrorEventArgs(ex));
            // Unlike most methods here, a failure is both reported through Error and rethrown to
            // the caller.
            throw;
        }
    }

    public void LoadChildren(FileNodeViewModel node)
    {
        // Rows with no node and virtual array rows have nothing to browse, so they get no
        // children.
        if (node.Node != null && !node.IsVirtualArrayNode)
        {
            if (node.Node.Category != OpcNodeCategory.Method)
            {
                // Children are appended without clearing the list first, so calling this twice on
                // a row adds each child twice.
                foreach (FileNodeViewModel watchNode in OpcBrowseWatchNodes(node))
                {
                    watchNode.PropertyChanged += new PropertyChangedEventHandler(HandleWatchNodePropertyChange);
                    node.Children.Add(watchNode);
                }
            }
            else
            {
                // A method row gets one editable child per input argument; these argument rows
                // feed CallMethod and are not hooked for Description changes.
                OpcMethodNodeInfo nodeInfo = (OpcMethodNodeInfo)node.Node;
                foreach (OpcArgumentInfo argInfo in nodeInfo.GetInputArguments())
                {
                    FileNodeViewModel arg = new FileNodeViewModel(node, argInfo)
                    {
                        AccessLevel = OpcAccessLevel.CurrentReadOrWrite,
                    };
                    node.Children.Add(arg);
                }
            }
        }
    }

    public void ReadItems(FileNodeViewModel[] watchNodes)
    {
        ReadItems((IEnumerable<FileNodeViewModel>)watchNodes);
    }

    public void ReadItems(IEnumerable<FileNodeViewModel> watchNodes)
    {
        try
        {
            // The caller's sequence is enumerated twice, once here and once for pairing results,
            // so it must yield the same nodes in the same order both times.
            List<OpcReadNode> readNodes = new List<OpcReadNode>();
            foreach (FileNodeViewModel watchNode in watchNodes)
            {
                readNodes.Add(new OpcReadNode(watchNode.Node.NodeId));
            }

            IEnumerable<OpcValue> values = _opcClient.ReadNodes(readNodes);
            using (IEnumerator<FileNodeViewModel> nodeEnumerator = watchNodes.GetEnumerator())
            using (IEnumerator<OpcValue> valueEnumerator = values.GetEnumerator())
            {
                while (true)
                {
                    Boolean hasNode = nodeEnumerator.MoveNext();
                    Boolean hasValue = valueEnumerator.MoveNext();
                    // Results are paired with nodes by position; if one sequence runs out before
                    // the other, the exception ends the loop and is reported through Error.
                    if (hasNode != hasValue)
                    {
                        throw new InvalidOperationException();
                    }

                    if (!hasNode)
                    {
                        break;
                    }

                    OpcValue value = valueEnumerator.Current;
                    UpdateNode(nodeEnumerator.Current, value.Value, value.Status, value.SourceTimestamp, value.ServerTimestamp);
                }
            }
        }
        catch (Exception ex)
        {
            this.OnErrorOccurred(new ErrorEventArgs(ex));
        }
    }

    /// <summary>
    /// Reads in one request what the values grid shows of each variable: the value with its
    /// status and timestamps, the data type and the access level. Nodes of other classes have
    /// none of these attributes, and method arguments have no node, so they are skipped.
    /// </summary>
    public void ReadAttributes(IEnumerable<FileNodeViewModel> watchNodes)
    {
        try
        {
            List<FileNodeViewModel> variables = watchNodes.Where(a => a.Node != null && a.Node.Category == OpcNodeCategory.Variable).ToList();
            if (variables.Count == 0)
            {
                return;
            }

            List<OpcReadNode> readNodes = new List<OpcReadNode>();
            foreach (FileNodeViewModel variable in variables)
            {
                readNodes.Add(new OpcReadNode(variable.Node.NodeId, OpcAttribute.Value));
                readNodes.Add(new OpcReadNode(variable.Node.NodeId, OpcAttribute.DataType));
                readNodes.Add(new OpcReadNode(variable.Node.NodeId, OpcAttribute.AccessLevel));
            }

            // Results come in request order, three per variable.
            OpcValue[] values = _opcClient.ReadNodes(readNodes).ToArray();
            // With two variables the results are values[0..2] for the first and values[3..5] for
            // the second, in the order Value, DataType, AccessLevel.
            for (Int32 i = 0; i < variables.Count; i++)
            {
                OpcValue value = values[3 * i];
                UpdateNode(variables[i], value.Value, value.Status, value.SourceTimestamp, value.ServerTimestamp);

                // A bad result has no value; the node then keeps what it had.
                if (values[3 * i + 1].Value is OpcNodeId dataTypeId)
                {
                    variables[i].DataType = (WatchNodeDataType)GetDataType(dataTypeId).Item1;
                }
                if (values[3 * i + 2].Value is OpcAccessLevel accessLevel)
                {
                    variables[i].AccessLevel = accessLevel;
                }
            }
        }
        catch (Exception ex)
        {
            this.OnErrorOccurred(new ErrorEventArgs(ex));
        }
    }

    public void WriteItems(FileNodeViewModel[] watchNodes)
    {
        WriteItems((IList<FileNodeViewModel>)watchNodes);
    }

    /// <summary>Ghi giá trị vào các nhánh được chọn.</summary>
    public void WriteItems(IList<FileNodeViewModel> watchNodes)
    {
        try
        {
            // Item2 keeps each request's position in watchNodes so write results can be put back
            // on the row that caused them.
            List<Tuple<OpcWriteNode, Int32>> writeNodes = new List<Tuple<OpcWriteNode, Int32>>();
            // These three hold the single whole-array write built from element rows;
            // arrayNodeIndex is the position of the first element row seen.
            OpcNodeId arrayNodeId = null;
            Int32 arrayNodeIndex = 0;
            Array arrayValue = null;
            for (Int32 i = 0; i < watchNodes.Count; i++)
            {
                FileNodeViewModel watchNode = watchNodes[i];

                // Đánh dấu chọn mới ghi
                if (watchNode.RawValue != null && (watchNode.AccessLevel & OpcAccessLevel.CurrentWrite) == OpcAccessLevel.CurrentWrite)
                {
                    // Nhánh chính - Ghi luôn
                    if (watchNode.ParentArrayIndex == null)
                    {
                        // A row with no array index is written as its own value.
                        writeNodes.Add(Tuple.Create(new OpcWriteNode(watchNode.Node.NodeId, watchNode.RawValue), i));
                    }
                    else
                    {
                        // The array row is looked up once, on the first element row; every later
                        // element row is set into that same array.
                        if (arrayValue == null)
                        {
                            foreach (FileNodeViewModel rootNode in _watchNodes)
                            {
                                // The element row shares its node id with the array row, so the
                                // search returns both, and the match without an array index is the
                                // array itself.
                                List<FileNodeViewModel> foundNodes = GetNodeByChildNodeId(rootNode, watchNode.Node.NodeId);
                                if (foundNodes != null && foundNodes.Count != 0)
                                {
                                    foreach (FileNodeViewModel foundNode in foundNodes)
                                    {
                                        if (foundNode.ParentArrayIndex == null)
                                        {
                                            arrayNodeId = foundNode.Node.NodeId;
                                            arrayValue = (Array)foundNode.RawValue;
                                            arrayNodeIndex = i;
                                            break;
                                        }
                                    }

                                    if (arrayValue != null)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // The element value is placed into the array at the row's index; the array
                        // is sent later as a single write.
                        arrayValue.SetValue(watchNode.RawValue, watchNode.ParentArrayIndex);
                    }
                }
            }

            // For example, rows [A, x[2], x[5]] give writes [(A, 0), (x, 1)]: one write for A and
            // one for the whole array x.
            if (arrayNodeId != null && arrayValue != null)
            {
                writeNodes.Add(Tuple.Create(new OpcWriteNode(arrayNodeId, arrayValue), arrayNodeIndex));
            }

            if (writeNodes.Count > 0)
            {
                // Results come back in the same order as the write requests, so results[i] pairs
                // with writeNodes[i]. Item2 maps each result back to its position in watchNodes.
                OpcStatusCollection results = _opcClient.WriteNodes(writeNodes.Select(a => a.Item1));
                // With the example above, results[1] sets the status of watchNodes[1], the first
                // element row, and not of x[5].
                for (Int32 i = 0; i < results.Count; i++)
                {
                    watchNodes[writeNodes[i].Item2].StatusCode = results[i].Code;
                    watchNodes[writeNodes[i].Item2].StatusDescription = FileNodeViewModel.GetStatusDescription(results[i]);
                }
            }
        }
        catch (Exception ex)
        {
            this.OnErrorOccurred(new ErrorEventArgs(ex));
        }
    }

    public void SubscribeItem(FileNodeViewModel watchNode)
    {
        lock (_lock)
        {
            if (watchNode != null)
            {
                if (watchNode.Category != WatchNodeCategory.Method)
                {
                    try
                    {
                        // Any earlier subscription is dropped first, so only the last subscribed
                        // row is watched.
                        UnsubscribeAll();

                        // A row whose children are all real nodes is watched through its children;
                        // a row without children, or with virtual array children, is watched
                        // itself.
                        if (watchNode.Children != null && watchNode.Children.Count > 0)
                        {
                            if (!watchNode.Children.Any(a => a.IsVirtualArrayNode))
                            {
                                Int32 pendingItems = 0;
                                foreach (FileNodeViewModel childNode in watchNode.Children)
                                {
                                    try
                                    {
                                        // The first child creates the subscription; later children
                                        // join it as monitored items.
                                        if (_opcSubscription == null)
                                            _opcSubscription = _opcClient.SubscribeDataChange(childNode.Node.NodeId, OpcAttribute.Value, OnDataChange);
                                        else
                                        {
                                            OpcMonitoredItem monitoredItem = new OpcMonitoredItem(childNode.Node.NodeId, OpcAttribute.Value);
                                            monitoredItem.DataChangeReceived += new OpcDataChangeReceivedEventHandler(OnDataChange);
                                            _opcSubscription.AddMonitoredItem(monitoredItem);

                                            // Pending items are applied in batches of 500, so 1001
                                            // children apply at 500, at 1000 and once more after
                                            // the loop.
                                            if (++pendingItems == 500)
                                            {
                                                pendingItems = 0;
                                                try
                                                {
                                                    _opcSubscription.ApplyChanges();
                                                }
                                                catch (Exception ex) when (ExceptionExtensions.FailFastOnOutOfMemory(ex))
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Setting Description raises the row's change handler,
                                        // which takes the same lock again; C# locks are re-entrant
                                        // on one thread, so this does not deadlock.
                                        childNode.Description = "Lỗi: " + ex.Message;
                                    }
                                }
                                _opcSubscription.ApplyChanges();

                                return;
                            }
                        }

                        // Reached for rows without children or with virtual array children.
                        LoadSubscribe(watchNode);
                    }
                    catch (Exception ex) when (ExceptionExtensions.FailFastOnOutOfMemory(ex))
                    {
                    }
                }
            }
        }
    }

    public void UnsubscribeAll()
    {
        // Takes no lock of its own; SubscribeItem calls it while already holding the lock.
        if (_opcSubscription != null)
        {
            _opcSubscription.Unsubscribe();
            _opcSubscription = null;
        }
    }

    protected void OnErrorOccurred(ErrorEventArgs e)
    {
        // The delegate is copied to a local so a handler removed between the null check and the
        // call cannot leave a null to invoke.
        EventHandler<ErrorEventArgs> eventHandler = Error;
        if (eventHandler != null)
        {
            eventHandler(this, e);
        }
    }

    protected void OnWatchChanged(ItemsEventArgs e)
    {
        EventHandler<ItemsEventArgs> eventHandler = WatchChanged;
        if (eventHandler != null)
        {
            eventHandler(this, e);
        }
    }

    /// <summary>Quét và trả tất cả các nút của máy chủ OPC.</summary>
    private List<FileNodeViewModel> OpcBrowseWatchNodes(FileNodeViewModel parentWatchNode)
    {
        // A null parent means browsing from the server's root folder, which is how LoadRootItems
        // gets the top level.
        OpcNodeInfo parentNode = parentWatchNode?.Node ?? _opcClient.BrowseNode(OpcObjectTypes.RootFolder);
        // Children with the same node id collapse to the last one seen; groups keep the order in
        // which each id first appears.
        IEnumerable<OpcNodeInfo> children = parentNode.Children().GroupBy(a => a.NodeId).Select(a => a.Last());

        // Nhóm
        List<FileNodeViewModel> watchNodes = new List<FileNodeViewModel>();
        foreach (OpcNodeInfo child in children)
        {
            FileNodeViewModel watchNode = new FileNodeViewModel(_opcProject, parentWatchNode, child);
            watchNodes.Add(watchNode);
        }
        return watchNodes;
    }

    private void HandleWatchNodePropertyChange(Object sender, PropertyChangedEventArgs e)
    {
        // Only a Description change leads to a write; other property changes are ignored.
        if (e.PropertyName == "Description")
        {
            lock (_lock)
            {
                if (_isLive)
                {
                    try
                    {
                        // WriteItems reports its own failures through Error, so this catch only
                        // covers what escapes it.
                        WriteItems(new FileNodeViewModel[] { (FileNodeViewModel)sender });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }

    /// <summary>Yêu cầu đánh dấu nhận giá trị từ máy chủ OPC.</summary>
    private void OnDataChange(Object sender, OpcDataChangeReceivedEventArgs e)
    {
        lock (_lock)
        {
            try
            {
                if (_isLive)
                {
                    OpcMonitoredItem monitoredItem = (OpcMonitoredItem)sender;
                    Boolean changed = false;
                    // Root rows are searched in order, and the search stops at the first root
                    // under which any row matches.
                    foreach (FileNodeViewModel rootNode in _watchNodes)
                    {
                        // The search looks only at descendants, so a root row whose own id matches
                        // is not updated here.
                        List<FileNodeViewModel> foundNodes = GetNodeByChildNodeId(rootNode, monitoredItem.NodeId);
                        if (foundNodes != null && foundNodes.Any())
                        {
                            foreach (FileNodeViewModel foundNode in foundNodes)
                            {
                                // Every matching row is updated, including element rows that share
                                // the array's node id and take their own element from the array
                                // value.
                                if (UpdateNode(foundNode, e.Item.Value.Value, e.Item.Value.Status, e.Item.Value.SourceTimestamp, e.Item.Value.ServerTimestamp))
                                {
                                    changed = true;
                                }
                            }
                            break;
                        }
                    }

                    if (changed)
                    {
                        // Raised once per notification and only when a row changed; the null
                        // argument names no particular rows.
                        OnWatchChanged(new ItemsEventArgs(null));
                    }
                }
            }
            catch (Exception ex)
            {
                this.OnErrorOccurred(new ErrorEventArgs(ex));
            }
        }
    }

    private Boolean UpdateNode(FileNodeViewModel watchNode, object value, OpcStatus opcStatus, DateTime? sourceTimestamp, DateTime? serverTimestamp)
    {
        // Returns true when the row's stored value, status or timestamps were replaced, which
        // OnDataChange uses to decide whether to raise WatchChanged.
        if (watchNode.ParentArrayIndex == null)
        {
            // A scalar row counts as unchanged only when its stored value is not null and equals
            // the new one and status code and both timestamps match; a null stored value always
            // counts as a change.
            if (watchNode.ValueSave != null && watchNode.ValueSave.Equals(value) &&
                watchNode.StatusCode == opcStatus.Code &&
                watchNode.SourceTimestamp == sourceTimestamp &&
                watchNode.ServerTimestamp == serverTimestamp)
            { }    // Không có thay đổi cần phải cập nhật.
            else
            {
                watchNode.ValueSave = value;
                watchNode.StatusCode = opcStatus.Code;
                watchNode.StatusDescription = FileNodeViewModel.GetStatusDescription(opcStatus);
                watchNode.SourceTimestamp = sourceTimestamp;
                watchNode.ServerTimestamp = serverTimestamp;

                return true;
            }
        }
        else
            if (!watchNode.ValueSave.Equals(value = ((Array)value).GetValue(watchNode.ParentArrayIndex)))
        {
            // An element row takes the element at its index from the array value and compares only
            // that element; for example, stored 5 and a new element of 5 with a newer timestamp
            // returns false and keeps the old status and timestamps.
            watchNode.ValueSave = value;
            watchNode.StatusCode = opcStatus.Code;
            watchNode.StatusDescription = FileNodeViewModel.GetStatusDescription(opcStatus);
            watchNode.SourceTimestamp = sourceTimestamp;
            watchNode.ServerTimestamp = serverTimestamp;

            return true;
        }

        return false;
    }

    private List<FileNodeViewModel> GetNodeByChildNodeId(FileNodeViewModel parentNode, OpcNodeId childNodeId)
    {
        // Returns null for a row without children but an empty list when it has children and none
        // match; callers check for both.
        if (parentNode.Children == null || parentNode.Children.Count == 0)
            return null;

        List<FileNodeViewModel> returnNodes = new List<FileNodeViewModel>();

        foreach (FileNodeViewModel watchNode in parentNode.Children)
        {
            // Namespace URIs are ignored, so ids are compared by namespace index and identifier
            // only. Method argument rows have no node and match no id.
            if (watchNode.Node != null && OpcNodeId.Equals(watchNode.Node.NodeId, childNodeId, OpcNodeIdComparison.IgnoreNamespaceUri))
            {
                returnNodes.Add(watchNode);
            }

            // Depth first: a child's own match comes before its descendants' matches, so the
            // results follow tree order.
            List<FileNodeViewModel> descendantMatches = GetNodeByChildNodeId(watchNode, childNodeId);
            if (descendantMatches != null && descendantMatches.Count() > 0)
            {
                returnNodes.AddRange(descendantMatches);
            }
        }

        return returnNodes;
    }

    /// <summary>
    /// The built-in type a data type's values travel as, and the data type's name. A derived type
    /// travels as its nearest built-in base type, an enumeration as Int32 (kind Enumeration) and a
    /// structure as ExtensionObject. Each data type is looked up once per session.
    /// </summary>
    private Tuple<OpcDataType, String> GetDataType(OpcNodeId dataTypeId)
    {
        Tuple<OpcDataType, String> dataType;
        // Each id is resolved on the first request and every later call returns the cached tuple.
        if (!_opcDataTypesCache.TryGetValue(dataTypeId, out dataType))
        {
            OpcDataTypeSystem typeSystem = _opcClient.GetDataTypeSystem();
            OpcDataTypeInfo type = typeSystem.GetType(dataTypeId);
            OpcDataType kind = OpcDataType.Null;
            OpcNodeId typeId = dataTypeId;
            // Walks up the base-type chain until it reaches a built-in id, an enumeration or a
            // structure, or finds no type; in the last case the kind stays Null.
            while (typeId != null)
            {
                // The built-in types are the ids 1 to 29 of namespace 0; OpcDataType uses the same
                // numbers.
                if (typeId.NamespaceIndex == 0 && !(typeId.Value is String) && Convert.ToInt32(typeId.Value) <= (Int32)OpcDataType.Enumeration)
                {
                    // For example, a namespace-2 type whose base is a namespace-0 numeric id
                    // within that range stops on the second pass and takes that id as its kind.
                    kind = (OpcDataType)Convert.ToInt32(typeId.Value);
                    break;
                }
                OpcDataTypeInfo baseType = typeSystem.GetType(typeId);
                if (baseType == null)
                {
                    break;
                }
                // An enumeration or structure stops the walk before its base types are reached.
                if (baseType.IsEnum || baseType.IsStructure)
                {
                    kind = baseType.IsEnum ? OpcDataType.Enumeration : OpcDataType.ExtensionObject;
                    break;
                }
                typeId = baseType.BaseTypeId;
            }
            // The name comes from the requested type itself and is null when the type system does
            // not know that type.
            dataType = Tuple.Create(kind, type?.Name.Value);
            _opcDataTypesCache.Add(dataTypeId, dataType);
        }
        return dataType;
    }

    private void OpcConnect()
    {
        try
        {
            lock (_lock)
            {
                // The lock is held for the whole connect, so locked operations on other threads
                // wait until it finishes or fails.
                _opcClient.Connect();
            }
        }
        catch (Exception ex)
        {
            this.OnErrorOccurred(new ErrorEventArgs(ex));
        }
    }

    private void LoadSubscribe(FileNodeViewModel watchNode)
    {
        try
        {
            // Any earlier subscription is dropped first, so a failure here leaves the session with
            // nothing subscribed.
            UnsubscribeAll();
            _opcSubscription = _opcClient.SubscribeDataChange(watchNode.Node.NodeId, OpcAttribute.Value, OnDataChange);
        }
        catch (Exception ex)
        {
            watchNode.Description = "Lỗi: " + ex.Message;
        }
    }
}
