/*
 * Wraps a list of license sources behind one object that passes each query to a single active
 * source and raises events when sources change. The constructor subscribes to every source's
 * validated and invalidated notifications and then calls RefreshSources. That refresh and both
 * notification handlers hold syncRoot while they refresh the status cache and choose the active
 * source again through SelectCurrentSource, which reads the sources via Aggregate. Most getters
 * return a value of current, and a few combine it with the assembly's timestamp. Exceptions come
 * from a chain of rules in which the first rule that reports an outcome decides, and an optional
 * factory may build the exception instead. The file also holds a two-value pair, a base for
 * license text fields and a native library loader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed partial class LicenseManager
    {
        /// <summary>
        /// A copy of the constructor's array, so later changes to that array do not reach the
        /// manager; readOnlySources wraps this same list.
        /// </summary>
        private readonly List<LicenseBase> sources;

        /// <summary>
        /// Null when the constructor got no assembly; GetAssembly and IsSupportExpired check for
        /// that.
        /// </summary>
        private readonly AssemblyMetadata assemblyMetadata;

        /// <summary>
        /// Guards sources and current: RefreshSources, both source handlers and Aggregate take it.
        /// Monitor locks are re-entrant, so Aggregate can lock again while its caller already holds
        /// the lock.
        /// </summary>
        private readonly object syncRoot;

        private readonly LocaleTag locale;

        /// <summary>
        /// The active source, replaced on each refresh and each source notification. It is null
        /// when there are no sources, and most public getters use it without a check.
        /// </summary>
        private LicenseBase current;

        /// <summary>
        /// When set, RunSynchronized sends event handlers to this object's thread.
        /// </summary>
        private ISynchronizeInvoke synchronizingObject;

        /// <summary>
        /// Built with no sources and no assembly, so current is null after construction. Members
        /// that read current throw on this instance, while GetAssembly, GetReadOnlySources and
        /// IsSupportExpired return without reading it.
        /// </summary>
        public static readonly LicenseManager Default = new LicenseManager(null, null, Array.Empty<LicenseBase>());
        /// <summary>
        /// Handler lists are stored as immutable delegates, and the Add and Remove methods swap
        /// them with compare-exchange instead of taking a lock.
        /// </summary>
        private EventHandler changed;

        private EventHandler expired;

        /// <summary>
        /// Read-only view over the same sources list, returned by GetReadOnlySources.
        /// </summary>
        private readonly ReadOnlySources readOnlySources;

        private readonly StatusCache statusCache;
        /// <summary>
        /// Order matters here: syncRoot and statusCache must exist before RefreshSources, which
        /// locks syncRoot and refreshes the cache. That final call sets current for the first time.
        /// </summary>
        internal LicenseManager(LocaleTag locale, Assembly assembly, params LicenseBase[] sources)
        {
            // Checks that the array is not null; an empty array is accepted and leaves current
            // null.
            Guard.RequireNotNull((object)sources, Strings.Get(796035424), true);
            this.locale = locale;
            if (assembly != null)
            {
                this.assemblyMetadata = new AssemblyMetadata(assembly);
            }
            this.sources = new List<LicenseBase>((IEnumerable<LicenseBase>)sources);
            this.readOnlySources = new ReadOnlySources(this.sources);
            for (int index = 0; index < this.sources.Count; index++)
            {
                LicenseBase source = this.sources[index];
                // Each source gets its own subscription, so the validation or invalidation of any
                // source chooses the active source again.
                source.AddValidated(new EventHandler(this.OnSourceValidated));
                source.AddInvalidated(new EventHandler(this.OnSourceInvalidated));
            }
            this.syncRoot = new object();
            // The cache receives GetSelf as a callback, so it reaches this manager when it needs
            // it.
            this.statusCache = new StatusCache(this.GetSelf);
            this.RefreshSources();
            return;
        }
        /// <summary>
        /// Lock-free add: read the list, build a combined one and publish it only if no other
        /// thread replaced the field in the meantime. On a race the loop retries with the value
        /// that thread stored. A null handler leaves the list as it was.
        /// </summary>
        public void AddChanged(EventHandler handler)
        {
            EventHandler observed = this.changed;
            EventHandler expected;
            do
            {
                expected = observed;
                EventHandler updated = (EventHandler)Delegate.Combine((Delegate)expected, (Delegate)handler);
                observed = Interlocked.CompareExchange<EventHandler>(ref this.changed, updated, expected);
            }
            while ((object)observed != (object)expected);
        }
        /// <summary>
        /// Same retry loop using Delegate.Remove. Removing a handler that was never added leaves
        /// the list unchanged, and removing the last one sets the field to null.
        /// </summary>
        public void RemoveChanged(EventHandler handler)
        {
            EventHandler observed = this.changed;
            EventHandler expected;
            do
            {
                expected = observed;
                EventHandler updated = (EventHandler)Delegate.Remove((Delegate)expected, (Delegate)handler);
                observed = Interlocked.CompareExchange<EventHandler>(ref this.changed, updated, expected);
            }
            while ((object)observed != (object)expected);
        }
        /// <summary>
        /// Same compare-exchange loop as AddChanged, applied to the expired list.
        /// </summary>
        public void AddExpired(EventHandler handler)
        {
            EventHandler observed = this.expired;
            EventHandler expected;
            do
            {
                expected = observed;
                EventHandler updated = (EventHandler)Delegate.Combine((Delegate)expected, (Delegate)handler);
                observed = Interlocked.CompareExchange<EventHandler>(ref this.expired, updated, expected);
            }
            while ((object)observed != (object)expected);
        }
        public void RemoveExpired(EventHandler handler)
        {
            EventHandler observed = this.expired;
            EventHandler expected;
            do
            {
                expected = observed;
                EventHandler updated = (EventHandler)Delegate.Remove((Delegate)expected, (Delegate)handler);
                observed = Interlocked.CompareExchange<EventHandler>(ref this.expired, updated, expected);
            }
            while ((object)observed != (object)expected);
        }
        /// <summary>
        /// Null for Default or for any manager built with an empty source array.
        /// </summary>
        public LicenseBase GetActiveSource()
        {
            return this.current;
        }
        /// <summary>
        /// Like most getters below, this passes straight to the active source with no null check,
        /// so it throws when current is null.
        /// </summary>
        public short GetTrialDays()
        {
            return this.current.GetInstanceBase();
        }
        public short GetMaxUsers()
        {
            return this.current.GetUsageBase();
        }
        public short GetGracePeriod()
        {
            return this.current.GetDaysBase();
        }
        public ReadOnlySources GetReadOnlySources()
        {
            return this.readOnlySources;
        }
        public DateTime GetIssueDate()
        {
            return this.current.GetMaxDate();
        }
        public DateTime GetExpiryDate()
        {
            return this.current.GetMinDate();
        }
        public DateTime GetLastCheckDate()
        {
            return this.current.GetActivationDate();
        }
        public string GetLicenseName()
        {
            return this.current.GetCurrentLicense().ToString();
        }
        public bool IsLicensed()
        {
            return this.current.IsExpiryValid();
        }
        public bool IsValidated()
        {
            return this.current.HasInstanceCount();
        }
        public bool IsPerpetual()
        {
            return this.current.AreInstancesExceeded();
        }
        public bool IsEvaluation()
        {
            return this.current.HasUsageCount();
        }
        public bool IsRegistered()
        {
            return this.current.HasDaysCount();
        }
        public bool IsAssemblyTrusted()
        {
            return this.current.HasValidDate();
        }
        public long GetSerialNumber()
        {
            return this.current.GetLicenseId();
        }
        public bool IsTampered()
        {
            return this.current.RequiresEvaluation();
        }
        public bool IsRevoked()
        {
            return this.current.IsExpired();
        }
        /// <summary>
        /// Usable requires three things: the active source's status is valid, the source is not
        /// expired (IsRevoked passes to IsExpired), and support has not lapsed.
        /// </summary>
        public bool IsUsable()
        {
            if (!this.IsOnline())
            {
                return false;
            }
            if (this.IsRevoked())
            {
                return false;
            }
            return !this.IsSupportExpired();
        }
        /// <summary>
        /// Support counts as expired only when an assembly was given and the active source reports
        /// HasValidDate. In that case a missing assembly timestamp counts as expired. Otherwise
        /// only calendar days are compared: a timestamp one day after the date from GetServerTime
        /// gives true, and the same day gives false.
        /// </summary>
        public bool IsSupportExpired()
        {
            if (this.assemblyMetadata == null || !this.IsAssemblyTrusted())
            {
                return false;
            }
            DateTime? dateTime = this.assemblyMetadata.GetTimestamp();
            if (!dateTime.HasValue)
            {
                return true;
            }
            DateTime serverTime = this.GetServerTime();
            DateTime serverDate = serverTime.Date;
            DateTime timestamp = dateTime.Value;
            return serverDate < timestamp.Date;
        }
        public bool IsOnline()
        {
            return this.current.IsValidStatus();
        }
        public short GetBuildNumber()
        {
            return this.current.GetInstanceCount();
        }
        public short GetEditionCode()
        {
            return this.current.GetUsageCount();
        }
        public short GetProductCode()
        {
            return this.current.GetDaysCount();
        }
        public IReadOnlyDictionary<string, object> GetProperties()
        {
            return this.current.GetMetadata();
        }
        public string GetOwnerName()
        {
            return this.current.GetLicenseKeyText();
        }
        public IReadOnlyDictionary<string, object> GetFeatures()
        {
            return this.current.GetCustomData();
        }
        public Assembly GetAssembly()
        {
            if (this.assemblyMetadata != null)
            {
                return this.assemblyMetadata.GetAssembly();
            }
            return null;
        }
        public short GetSubscriptionLevel()
        {
            return this.current.GetInstancesRemaining();
        }
        public short GetSeatCount()
        {
            return this.current.GetUsageRemaining();
        }
        public short GetRegionCode()
        {
            return this.current.GetDaysRemaining();
        }
        public string GetProductKey()
        {
            return this.current.GetProductName();
        }
        /// <summary>
        /// Adds SupportExpired to the source's flags. Because Valid is zero, a source that reports
        /// Valid still yields a non-valid status here once support has lapsed.
        /// </summary>
        public LicenseFlags GetStatus()
        {
            LicenseFlags status = this.current.GetStatus();
            if (this.IsSupportExpired())
            {
                status |= LicenseFlags.SupportExpired;
            }
            return status;
        }
        /// <summary>
        /// Server time is the active source's GetExpirationDate value, and IsSupportExpired
        /// compares against it.
        /// </summary>
        public DateTime GetServerTime()
        {
            return this.current.GetExpirationDate();
        }
        /// <summary>
        /// These attributes let a designer show the property, with null as its default.
        /// </summary>
        [BrowsableAttribute(true)]
        [DefaultValueAttribute((string)null)]
        public ISynchronizeInvoke SyncInvoker
        {
            get
            {
                return this.synchronizingObject;
            }
            set
            {
                this.synchronizingObject = value;
            }
        }

        public bool IsBlocked()
        {
            return this.current.IsRevoked();
        }
        public LicenseInfo GetLicenseInfo()
        {
            return this.current.GetLicenseData();
        }
        public int GetCheckInterval()
        {
            return this.current.GetVersion();
        }
        internal StatusCache GetLazyInstance()
        {
            return this.statusCache;
        }
        internal AboutOptions GetLicenseKey()
        {
            return this.current.GetLicenseMode();
        }
        /// <summary>
        /// Prefers the locale passed to the constructor and falls back to the active source's
        /// current license tag when none was given.
        /// </summary>
        internal LocaleTag GetHost()
        {
            LocaleTag host = this.locale;
            if (host == null)
            {
                host = this.current.GetCurrentLicense();
            }
            return host;
        }
        public bool ValidateSource(int count)
        {
            return this.current.IsAllowedCount(count);
        }
        /// <summary>
        /// Refreshes every source first, then chooses the active source from the refreshed state,
        /// then refreshes the status cache so it sees the new current. All three steps run under
        /// syncRoot, so a notification handled on another thread waits until they finish.
        /// </summary>
        public void RefreshSources()
        {
            object lockObject = this.syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                for (int index = 0; index < this.sources.Count; index++)
                {
                    this.sources[index].Refresh();
                }
                this.current = this.SelectCurrentSource();
                this.GetLazyInstance().Refresh();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Uses the default rule alone, together with the shared cached factory.
        /// </summary>
        public Exception CreateDefaultException()
        {
            return this.CreateExceptionFromRules(new LicenseExceptionFactory[1] { LicenseExceptionFactory.Instance() });
        }
        /// <summary>
        /// The factory delegate is built once and cached in a static field. Two threads racing here
        /// may each build one, and either delegate behaves the same because both call
        /// InstanceHolder.Instance.Create.
        /// </summary>
        public Exception CreateExceptionFromRules(LicenseExceptionFactory[] rules)
        {
            ExceptionFactory factory = InstanceHolder.cachedContext;
            if (factory == null)
            {
                factory = new ExceptionFactory(InstanceHolder.Instance.Create);
                InstanceHolder.cachedContext = factory;
            }
            return this.BuildException(factory, rules);
        }
        /// <summary>
        /// An empty rule array makes BuildException fall back to the default rule.
        /// </summary>
        public Exception CreateExceptionFromContext(ExceptionFactory factory)
        {
            return this.BuildException(factory, Array.Empty<LicenseExceptionFactory>());
        }
        /// <summary>
        /// Returns null when no rule reports a problem. The first non-null rule whose GetStatus is
        /// not None decides, and later rules are not asked. Example: for rules {null, A, B}, where
        /// A returns None and B returns an outcome, B's outcome is used, and B builds the exception
        /// if the factory is null or returns null.
        /// </summary>
        public Exception BuildException(ExceptionFactory factory, LicenseExceptionFactory[] rules)
        {
            ValidationOutcome outcome;
            LicenseExceptionFactory rule;
            if (rules == null || rules.Length == 0)
            {
                // A missing or empty list means the default rule alone.
                rules = new LicenseExceptionFactory[1] { LicenseExceptionFactory.Instance() };
            }
            outcome = ValidationOutcome.None;
            rule = null;
            for (int index = 0; index < rules.Length; index++)
            {
                rule = rules[index];
                if (rule != null)
                {
                    outcome = rule.GetStatus(this);
                    if (outcome != ValidationOutcome.None)
                    {
                        break;
                    }
                }
            }
            if (outcome == ValidationOutcome.None)
            {
                return null;
            }
            Exception exception = factory?.Invoke(this, outcome);
            if (exception == null)
            {
                // rule is non-null here, because a non-None outcome can only come from a non-null
                // rule.
                exception = rule.CreateException(this, outcome);
            }
            return exception;
        }
        /// <summary>
        /// The handler is copied to a local, so a concurrent Remove cannot set the field to null
        /// between the check and the call. When raised from a source notification, the handler runs
        /// while syncRoot is still held.
        /// </summary>
        protected void OnChanged(EventArgs e)
        {
            EventHandler handler = this.changed;
            if (handler != null)
            {
                this.RunSynchronized(() => handler((object)this, e));
            }
        }
        protected void OnExpired(EventArgs e)
        {
            EventHandler handler = this.expired;
            if (handler != null)
            {
                this.RunSynchronized(() => handler((object)this, e));
            }
        }
        /// <summary>
        /// Folds the accepted sources into result in list order, under syncRoot. A source is
        /// accepted when it is not expired or includeExpired is set, and when it is valid or
        /// includeInvalid is set. With newestOnly, a source also needs a GetMinDate strictly later
        /// than the last accepted one, and this follows list order rather than sorting: min dates
        /// 5, 3, 7 accept the first and the third. Without newestOnly, latest stays at
        /// DateTime.MinValue and never rejects a source.
        /// </summary>
        private T Aggregate<T>(Func<LicenseBase, T, T> accumulate, T seed, bool newestOnly, bool includeExpired, bool includeInvalid)
        {
            LicenseBase source;
            T result = seed;
            DateTime latest = DateTime.MinValue;
            lock (this.syncRoot)
            {
                bool accepted;
                for (int index = 0; index < this.sources.Count; index++)
                {
                    source = this.sources[index];
                    // The single | evaluates both sides, so IsExpired runs even when
                    // includeExpired is true.
                    if (accepted = !source.IsExpired() | includeExpired)
                    {
                        accepted = (latest < source.GetMinDate() || !newestOnly);
                    }
                    if (accepted)
                    {
                        accepted = (source.IsValidStatus() | includeInvalid);
                    }
                    if (!accepted)
                    {
                        continue;
                    }
                    if (newestOnly)
                    {
                        latest = source.GetMinDate();
                    }
                    result = accumulate(source, result);
                }
                return result;
            }
        }
        /// <summary>
        /// A source reported a successful validation: refresh the cache, choose the active source
        /// again and raise Changed. All of this happens while syncRoot is held, so the handlers run
        /// with the lock held.
        /// </summary>
        private void OnSourceValidated(object sender, EventArgs e)
        {
            object lockObject = this.syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                this.GetLazyInstance().Refresh();
                this.current = this.SelectCurrentSource();
                this.OnChanged(e);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Same steps as OnSourceValidated, but raises Expired instead of Changed.
        /// </summary>
        private void OnSourceInvalidated(object sender, EventArgs e)
        {
            object lockObject = this.syncRoot;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                this.GetLazyInstance().Refresh();
                this.current = this.SelectCurrentSource();
                this.OnExpired(e);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// When the synchronizing object reports InvokeRequired, runs the action on that object's
        /// thread through a blocking Invoke. With no object, or when already on its thread, runs
        /// the action directly on the calling thread.
        /// </summary>
        private void RunSynchronized(Action action)
        {
            bool invokeRequired;
            ISynchronizeInvoke invoker = this.synchronizingObject;
            if ((object)invoker != null)
            {
                invokeRequired = invoker.InvokeRequired;
            }
            else
            {
                invokeRequired = false;
            }
            if (invokeRequired)
            {
                this.synchronizingObject.Invoke((Delegate)action, (object[])null);
                return;
            }
            action();
        }
        private LicenseManager GetSelf()
        {
            return this;
        }
        [Serializable]
        private sealed partial class InstanceHolder
        {
            /// <summary>
            /// Filled on first use by CreateExceptionFromRules and shared by all managers.
            /// </summary>
            public static ExceptionFactory cachedContext;

            /// <summary>
            /// The single instance whose Create method backs the cached factory.
            /// </summary>
            public static readonly InstanceHolder Instance = new InstanceHolder();
        }
    }
/// <summary>
/// Immutable pair compared by value: two pairs are equal when both components match under the
/// default comparers of their types.
/// </summary>
internal sealed class Pair6<T0, T1>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [DebuggerHidden]
        public Pair6(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }
        public T0 GetFirst()
        {
            return this.first;
        }
        public T1 GetSecond()
        {
            return this.second;
        }
        [DebuggerHidden]
        public override bool Equals(object obj)
        {
            // The as cast returns null for other types, including a Pair6 with different type
            // arguments, so such objects compare unequal.
            Pair6<T0, T1> other = obj as Pair6<T0, T1>;
            if (other != null)
            {
                if (EqualityComparer<T0>.Default.Equals(this.first, other.first))
                {
                    return EqualityComparer<T1>.Default.Equals(this.second, other.second);
                }
            }
            return false;
        }
        [DebuggerHidden]
        public override int GetHashCode()
        {
            int seed = 2092841564;
            EqualityComparer<T0> firstComparer = EqualityComparer<T0>.Default;
            int firstHash = firstComparer.GetHashCode(this.first);
            EqualityComparer<T1> secondComparer = EqualityComparer<T1>.Default;
            // Combines the two component hashes with fixed constants. Equal pairs give equal
            // hashes because this uses the same default comparers as Equals.
            return (seed + firstHash) * -1521134295 + secondComparer.GetHashCode(this.second);
        }
        [DebuggerHidden]
        public override string ToString()
        {
            // Null components become null arguments, which string.Format writes as empty text.
            string firstText = ((object)this.first)?.ToString();
            string secondText = ((object)this.second)?.ToString();
            return string.Format((IFormatProvider)null, Strings.Get(796051994), new object[2]
            {
                firstText,
                secondText
            });
        }
    }
/// <summary>
/// Text fields that describe a license. Every getter is virtual, so a derived class can return its
/// own value in place of the stored field.
/// </summary>
internal abstract class LicenseInfo {
    private readonly string licenseeName;
    private readonly string companyName;
    private readonly string productName;
    private readonly string productVersion;
    private readonly string contactName;
    private readonly string email;
    private readonly string phone;
    private readonly string address;
    private readonly string website;
    private readonly string notes;
    private readonly string licenseType;
    private readonly string licenseId;
    public virtual string GetLicenseeName()
    {
        return this.licenseeName;
    }
    public virtual string GetCompanyName()
    {
        return this.companyName;
    }
    public virtual string GetProductName()
    {
        return this.productName;
    }
    public virtual string GetProductVersion()
    {
        return this.productVersion;
    }
    public virtual string GetContactName()
    {
        return this.contactName;
    }
    public virtual string GetEmail()
    {
        return this.email;
    }
    public virtual string GetPhone()
    {
        return this.phone;
    }
    public virtual string GetAddress()
    {
        return this.address;
    }
    public virtual string GetWebsite()
    {
        return this.website;
    }
    public virtual string GetNotes()
    {
        return this.notes;
    }
    public virtual string GetLicenseType()
    {
        return this.licenseType;
    }
    public virtual string GetLicenseId()
    {
        return this.licenseId;
    }
}
/// <summary>
/// Loads a native module by path, through LoadLibrary on Windows and through the dynamic linker on
/// other platforms.
/// </summary>
internal static class NativeLibraryLoader
{
    /// <summary>
    /// Outside Windows, makes one DlError call when the class is first used and discards the
    /// result. Any exception from that call is swallowed, so type initialization itself does not
    /// fail.
    /// </summary>
    static NativeLibraryLoader()
    {
        if (!PlatformInfo.IsWindows())
        {
            try
            {
                nint error = DynamicLinker.LibDlNative.DlError();
                return;
            }
            catch
            {
                return;
            }
        }
    }
    /// <summary>
    /// Throws when the module cannot be loaded. The returned handle is not kept, so a successful
    /// call only confirms that the module loaded.
    /// </summary>
    public static void EnsureModuleLoaded(string path)
    {
        if (PlatformInfo.IsWindows())
        {
            if (NativeMethods.Kernel32.LoadLibrary(path) == System.IntPtr.Zero)
            {
                // The parameterless Win32Exception picks up the last Win32 error code and its
                // system message.
                throw new System.ComponentModel.Win32Exception();
            }
        }
        else if (DynamicLinker.LibDlNative.DlOpen(path, 258) == System.IntPtr.Zero)
        {
            // dlerror returns the text of the most recent dynamic-linking error, or null when none
            // is recorded. That text becomes the exception message, with a fixed fallback from the
            // string table when it is null.
            nint works = DynamicLinker.LibDlNative.DlError();
            var reason = works == System.IntPtr.Zero ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(works);
            if (reason == null)
            {
                reason = Strings.Get(796040607);
            }
            throw new System.ArgumentException(reason);
        }
    }
}
