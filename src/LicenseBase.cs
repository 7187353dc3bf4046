/*
 * Defines an abstract license whose status checks are built from overridable count, date and
 * machine-code getters, plus a small immutable generic pair and a license-info class backed by a
 * string map. LicenseBase's defaults are short.MaxValue counts, zero bases, extreme dates and an
 * empty machine code, and the Has* checks read these as "no limit"; subclasses override the
 * getters to impose limits. The checks run under one shared monitor, and GetStatus combines them
 * into LicenseFlags. DictionaryLicense answers each field by looking up a key from Strings.Get,
 * returning null when that key is absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;

internal abstract class LicenseBase
{
	private readonly IReadOnlyDictionary<string, object> metadata;

	/// <summary>
	/// Monitor object taken by every locking check below; Monitor is re-entrant, so a check that
	/// calls another locking check on the same thread does not deadlock.
	/// </summary>
	private readonly object syncRoot;

	private EventHandler validated;

	private EventHandler invalidated;

	public abstract long GetLicenseId();

	public abstract bool RequiresEvaluation();

	public abstract string GetProductName();

	public abstract DateTime GetExpirationDate();

	public abstract LicenseInfo GetLicenseData();

	public abstract IEnumerable<byte[]> GetKeyParts();

	public abstract bool IsMachineCodeValid();

	protected LicenseBase()
	{
		syncRoot = new object();
		metadata = new Dictionary<string, object>();
	}

	/// <summary>
	/// Lock-free add: read the current delegate, build the combined one, and swap it in only if
	/// nobody changed the field meanwhile. On a lost race, CompareExchange returns the newer value
	/// and the loop retries with it. The other three add/remove methods use the same pattern.
	/// </summary>
	public void AddValidated(EventHandler handler)
	{
		EventHandler eventHandler = validated;
		EventHandler eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref validated, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	/// <summary>
	/// Delegate.Remove leaves the list unchanged when the handler is absent, so removing an unknown
	/// handler is harmless.
	/// </summary>
	public void RemoveValidated(EventHandler handler)
	{
		EventHandler eventHandler = validated;
		EventHandler eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref validated, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	public void AddInvalidated(EventHandler handler)
	{
		EventHandler eventHandler = invalidated;
		EventHandler eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref invalidated, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	public void RemoveInvalidated(EventHandler handler)
	{
		EventHandler eventHandler = invalidated;
		EventHandler eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref invalidated, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	public virtual short GetInstanceBase()
	{
		return 0;
	}

	public virtual short GetUsageBase()
	{
		return 0;
	}

	public virtual short GetDaysBase()
	{
		return 0;
	}

	public virtual DateTime GetMaxDate()
	{
		return DateTime.MaxValue;
	}

	public virtual DateTime GetMinDate()
	{
		return DateTime.MinValue;
	}

	public virtual DateTime GetActivationDate()
	{
		return DateTime.MinValue;
	}

	/// <summary>
	/// Returns null only if GetCurrentLicense returns null; the default override returns
	/// LocaleTag.Default instead.
	/// </summary>
	public string GetLicenseKey()
	{
		LocaleTag tag = GetCurrentLicense();
		if (tag == null)
		{
			return null;
		}
		return tag.ToString();
	}

	public virtual bool IsFeatureEnabled()
	{
		return false;
	}

	public virtual bool IsLocked()
	{
		return false;
	}

	/// <summary>
	/// True only when GetMaxDate lies strictly between DateTime.MinValue and DateTime.MaxValue;
	/// with the default MaxValue this returns false.
	/// </summary>
	public virtual bool IsExpiryValid()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			DateTime dateTime = GetMaxDate();
			if (dateTime > DateTime.MinValue)
			{
				return dateTime < DateTime.MaxValue;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// A null array, an empty array or an all-zero array all count as having no machine code, which
	/// is the default case.
	/// </summary>
	public virtual bool HasMachineCode()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			byte[] array = GetMachineCode();
			if (array != null && array.Length != 0)
			{
				return !array.All((byte b) => b == 0);
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// True only for counts from 1 to 32766. The default short.MaxValue (32767), zero and negatives
	/// all mean no instance limit. HasUsageCount and HasDaysCount apply the same range.
	/// </summary>
	public virtual bool HasInstanceCount()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			short num = GetInstanceCount();
			if (num > 0)
			{
				return num < 32767;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// Computed in int, so no short overflow. Example: count 5 and base 7 give -2, which means
	/// exceeded; count 5 and base 5 give 0, which does not.
	/// </summary>
	public virtual bool AreInstancesExceeded()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (HasInstanceCount())
			{
				return GetInstanceCount() - GetInstanceBase() < 0;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual bool HasUsageCount()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			short num = GetUsageCount();
			if (num > 0)
			{
				return num < 32767;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual bool HasDaysCount()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			short num = GetDaysCount();
			if (num > 0)
			{
				return num < 32767;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual bool HasValidDate()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			DateTime dateTime = GetExpirationDate();
			if (dateTime > DateTime.MinValue)
			{
				return dateTime < DateTime.MaxValue;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// True only when a day count is set and the remainder is exactly 0, e.g. count 30 and base 30.
	/// </summary>
	public virtual bool IsExpired()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (HasDaysCount())
			{
				return GetDaysRemaining() == 0;
			}
			return false;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual bool IsValidStatus()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			// DebuggerDetected is masked off first, so an attached debugger alone does not change
			// the result; any other flag set by GetStatus does.
			return (GetStatus() & ~LicenseFlags.DebuggerDetected) == LicenseFlags.Valid;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual byte[] GetMachineCode()
	{
		return Array.Empty<byte>();
	}

	public virtual string GetMachineCodeBase64()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			byte[] array = GetMachineCode();
			// All() is true for an empty array, so an empty code also yields string.Empty rather
			// than an empty Base64 string.
			if (array == null || array.All((byte b) => b == 0))
			{
				return string.Empty;
			}
			return Convert.ToBase64String(array);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// short.MaxValue here is the value HasInstanceCount treats as no limit; the same applies to
	/// GetUsageCount and GetDaysCount.
	/// </summary>
	public virtual short GetInstanceCount()
	{
		return short.MaxValue;
	}

	public virtual short GetUsageCount()
	{
		return short.MaxValue;
	}

	public virtual short GetDaysCount()
	{
		return short.MaxValue;
	}

	/// <summary>
	/// Both this and GetCustomData return the same dictionary created in the constructor, and
	/// nothing in this class ever adds entries to it.
	/// </summary>
	public virtual IReadOnlyDictionary<string, object> GetMetadata()
	{
		return metadata;
	}

	public virtual string GetLicenseKeyText()
	{
		LocaleTag tag = GetCurrentLicense();
		if (tag == null)
		{
			return null;
		}
		return tag.ToString();
	}

	public virtual IReadOnlyDictionary<string, object> GetCustomData()
	{
		return metadata;
	}

	/// <summary>
	/// Returns count minus base, cast to short, or short.MaxValue when no count is set. Example:
	/// count 10 and base 3 give 7. GetUsageRemaining and GetDaysRemaining work the same way.
	/// </summary>
	public virtual short GetInstancesRemaining()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (HasInstanceCount())
			{
				return (short)(GetInstanceCount() - GetInstanceBase());
			}
			return short.MaxValue;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual short GetUsageRemaining()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (HasUsageCount())
			{
				return (short)(GetUsageCount() - GetUsageBase());
			}
			return short.MaxValue;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public virtual short GetDaysRemaining()
	{
		object obj = syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (HasDaysCount())
			{
				return (short)(GetDaysCount() - GetDaysBase());
			}
			return short.MaxValue;
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	/// <summary>
	/// Takes no lock of its own, but each check it calls locks syncRoot separately, so the flags
	/// may come from different moments. Valid is always the starting value, and the other flags are
	/// ORed onto it.
	/// </summary>
	public virtual LicenseFlags GetStatus()
	{
		LicenseFlags status = LicenseFlags.Valid;
		if (Debugger.IsAttached)
		{
			status |= LicenseFlags.DebuggerDetected;
		}
		if (IsExpired())
		{
			status |= LicenseFlags.Expired;
		}
		// EvaluationExpired needs both an evaluation license and expiry, so it never appears
		// without Expired.
		if (RequiresEvaluation() && IsExpired())
		{
			status |= LicenseFlags.EvaluationExpired;
		}
		if (AreInstancesExceeded())
		{
			status |= LicenseFlags.InstancesExceeded;
		}
		// Same condition as IsExpired, so UsageDaysExceeded is always set together with Expired.
		if (HasDaysCount() && GetDaysRemaining() == 0)
		{
			status |= LicenseFlags.UsageDaysExceeded;
		}
		// IsMachineCodeValid is consulted only when a non-zero machine code exists.
		if (HasMachineCode() && !IsMachineCodeValid())
		{
			status |= LicenseFlags.MachineCodeInvalid;
		}
		return status;
	}

	public virtual bool IsRevoked()
	{
		return false;
	}

	public virtual bool IsActive()
	{
		return true;
	}

	public virtual bool IsRegistered()
	{
		return true;
	}

	public virtual int GetVersion()
	{
		return 1;
	}

	internal virtual AboutOptions GetLicenseMode()
	{
		return AboutOptions.None;
	}

	internal virtual LocaleTag GetCurrentLicense()
	{
		return LocaleTag.Default;
	}

	/// <summary>
	/// Lets subclasses lock on the same object as the base checks, so their updates and those
	/// checks exclude each other.
	/// </summary>
	protected object GetSyncRoot()
	{
		return syncRoot;
	}

	/// <summary>
	/// Enumerable.First throws InvalidOperationException when GetKeyParts yields nothing.
	/// </summary>
	public virtual string GetFirstKeyPart()
	{
		return Convert.ToBase64String(GetKeyParts().First());
	}

	public virtual bool IsAllowedCount(int count)
	{
		return false;
	}

	public virtual void Refresh()
	{
	}

	protected virtual void OnStateChanged(bool state)
	{
	}

	/// <summary>
	/// The handler is copied to a local first, so a concurrent removal cannot null the field
	/// between the null check and the call.
	/// </summary>
	protected virtual void OnValidated(EventArgs e)
	{
		EventHandler eventHandler = validated;
		if (eventHandler != null)
		{
			eventHandler(this, e);
		}
	}

	protected virtual void OnInvalidated(EventArgs e)
	{
		EventHandler eventHandler = invalidated;
		if (eventHandler != null)
		{
			eventHandler(this, e);
		}
	}
}
/// <summary>
/// An immutable two-value holder with value equality. Equals matches only another Pair8 with the
/// same type arguments, compares both parts with the default comparers, and tolerates nulls.
/// </summary>
internal sealed class Pair8<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 first;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 second;

	[DebuggerHidden]
	public Pair8(T0 first, T1 second)
	{
		this.first = first;
		this.second = second;
	}

	public T0 GetFirst()
	{
		return first;
	}

	public T1 GetSecond()
	{
		return second;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		Pair8<T0, T1> other = obj as Pair8<T0, T1>;
		if (other != null && EqualityComparer<T0>.Default.Equals(first, other.first))
		{
			return EqualityComparer<T1>.Default.Equals(second, other.second);
		}
		return false;
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// Folds both component hashes into one, so equal pairs hash equally.
		return (133587957 + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		// A null provider means the current culture; a null part is passed as a null argument.
		return string.Format(null, Strings.Get(796052019), first?.ToString(), second?.ToString());
	}
}
internal sealed class DictionaryLicense : LicenseInfo
{
	private readonly Dictionary<string, string> values;

	/// <summary>
	/// Guard.RequireNotNull rejects a null map before it is stored; the map is kept by reference,
	/// not copied.
	/// </summary>
	internal DictionaryLicense(Dictionary<string, string> values)
	{
		Guard.RequireNotNull(values, Strings.Get(796033686), false);
		this.values = values;
	}

	[SpecialName]
	public override string GetLicenseeName()
	{
		if (values.TryGetValue(Strings.Get(796034481), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetCompanyName()
	{
		if (values.TryGetValue(Strings.Get(796033637), out string value))
		{
			string result = value;
			return result;
		}
		return this.GetPhone();
	}

	[SpecialName]
	public override string GetProductName()
	{
		if (values.TryGetValue(Strings.Get(796033676), out string value))
		{
			string result = value;
			return result;
		}
		return this.GetAddress();
	}

	[SpecialName]
	public override string GetProductVersion()
	{
		if (values.TryGetValue(Strings.Get(796034316), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetContactName()
	{
		if (values.TryGetValue(Strings.Get(796034449), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetEmail()
	{
		if (values.TryGetValue(Strings.Get(796034386), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetPhone()
	{
		if (values.TryGetValue(Strings.Get(796034345), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetAddress()
	{
		if (values.TryGetValue(Strings.Get(796034380), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetWebsite()
	{
		if (values.TryGetValue(Strings.Get(796033571), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	/// <summary>
	/// Tries two keys in order, and the first one present wins; if neither is present, returns
	/// null.
	/// </summary>
	public string DisplayName()
	{
		if (values.TryGetValue(Strings.Get(796033709), out string value))
		{
			string result = value;
			return result;
		}
		if (values.TryGetValue(Strings.Get(796033720), out string value2))
		{
			string result2 = value2;
			return result2;
		}
		return null;
	}

	[SpecialName]
	public override string GetNotes()
	{
		if (values.TryGetValue(Strings.Get(796034554), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	[SpecialName]
	public override string GetLicenseType()
	{
		if (values.TryGetValue(Strings.Get(796033564), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}

	/// <summary>
	/// Returns false when the key is missing or its text is not parsable; bool.TryParse accepts
	/// "true" or "false" in any letter case.
	/// </summary>
	public bool IsTrial()
	{
		if (values.TryGetValue(Strings.Get(796033713), out string value) && bool.TryParse(value, out bool result))
		{
			return result;
		}
		return false;
	}

	/// <summary>
	/// TryParse sets result to 0 when it fails, hence the reset. Examples: missing key gives 1, "5"
	/// gives 5, "0" or "abc" gives 1.
	/// </summary>
	public int GetSeatCount()
	{
		int result = 1;
		if (values.TryGetValue(Strings.Get(796033616), out string value) && (!int.TryParse(value, out result) || result <= 0))
		{
			result = 1;
		}
		return result;
	}

	[SpecialName]
	public override string GetLicenseId()
	{
		if (values.TryGetValue(Strings.Get(796034519), out string value))
		{
			string result = value;
			return result;
		}
		return null;
	}
}
