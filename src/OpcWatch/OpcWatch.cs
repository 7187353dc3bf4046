/*
 * Declares the shared contracts and native bindings that other code builds on: string filtering,
 * an untyped and a typed cursor pair, disposal, text formatting and change notification. It also
 * holds P/Invoke signatures for a Windows message box and for dlopen/dlerror, along with
 * marshalable record types and callback delegates. The enums cover file view modes, security
 * settings, and node categories and data types. None of these members has a body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;

internal interface IStringFilter
{
	void ApplyFilter(Func<string, bool> predicate);

	IEnumerable<string> QueryFilter(Func<string, bool> predicate);

	void ApplyFilter(Func<string, bool> predicate, string first, string second);
}

internal interface ISequence
{
	/// <summary>
	/// Untyped entry point; typed sequences add GetEnumerator below, so a caller can enumerate
	/// either way.
	/// </summary>
	ICursor GetEnumerator2();
}

internal interface ITypedSequence<T> : ISequence
{
	ITypedCursor<T> GetEnumerator();
}

internal delegate Exception ExceptionFactory(LicenseManager manager, ValidationOutcome outcome);

internal interface ICursor
{
	bool MoveNext();

	object GetCurrent();

	void Reset();
}

internal interface IResource
{
	/// <summary>
	/// Declares its own Dispose instead of deriving from IDisposable, so a value typed only as
	/// IResource cannot go in a using statement.
	/// </summary>
	void Dispose();
}

internal interface ITypedCursor<T> : ICursor, IResource
{
	/// <summary>
	/// The new modifier hides ICursor.GetCurrent, so through this interface the call returns T,
	/// while through ICursor it returns object.
	/// </summary>
	new T GetCurrent();
}

internal static partial class UserInterop
{
	internal static partial class MessageBoxNative
	{
		/// <summary>
		/// ExactSpelling with Unicode binds exactly MessageBoxW and marshals both strings as
		/// UTF-16.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "MessageBoxW", ExactSpelling = true, CharSet = CharSet.Unicode)]
		public static extern MessageBoxResult MessageBoxW(IntPtr owner, string text, string caption, MessageBoxFlags style);
	}
}

[SuppressUnmanagedCodeSecurity]
internal static class DynamicLinker
{
	internal static class LibDlNative
	{
		/// <summary>
		/// Returns a native string pointer that the caller must marshal; it is zero when no error
		/// is pending.
		/// </summary>
		[DllImport("libdl", EntryPoint = "dlerror", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DlError();

		/// <summary>
		/// Flags pass through as a raw int and the path marshals as a narrow string; a zero handle
		/// means failure, and dlerror then gives the reason.
		/// </summary>
		[DllImport("libdl", EntryPoint = "dlopen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DlOpen(string fileName, int flags);
	}
}

/// <summary>
/// Field order is the marshaled layout, so reordering these fields breaks interop.
/// </summary>
internal struct CWPRETSTRUCT
{
	public IntPtr lResult;

	public IntPtr lParam;

	public IntPtr wParam;

	public uint message;

	public IntPtr hwnd;
}

internal delegate void NativeCallback(int code, IntPtr wParam, IntPtr lParam);

internal delegate IntPtr NativeFunction(int code, IntPtr wParam, IntPtr lParam);

/// <summary>
/// Sequential layout lets this class marshal by reference, so field order matters here too.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class RecordHeader
{
	public int Code;

	public IntPtr Handle;

	public int Size;
}

internal interface ITextFormatter
{
	string FormatText(string text, CultureInfo culture, string format);
}

internal interface IChangeNotifier : IDisposable
{
	void SubscribeChanged(EventHandler handler);

	void UnsubscribeChanged(EventHandler handler);
}

namespace OpcWatch
{
	/// <summary>
	/// FieldLabel supplies the display text for each member.
	/// </summary>
	internal enum FileViewMode
	{
		[FieldLabel("Text")]
		Text = 0,
		[FieldLabel("Hex")]
		Hex = 1
	}

	/// <summary>
	/// Members take implicit values 0 through 6, so inserting or reordering members changes any
	/// stored numbers.
	/// </summary>
	[Serializable]
	public enum SecurityAlgorithm
	{
		Auto,
		Custom,
		None,
		Basic128Rsa15,
		Basic256,
		Basic256Sha256,
		Https
	}

	[DataContract]
	public enum SecurityMode
	{
		Invalid,
		None,
		Sign,
		SignAndEncrypt
	}

	internal enum WatchNodeCategory
	{
		Source = 0,
		Folder = 1,
		Object = 2,
		Method = 3,
		File = 4,
		DataVariable = 5,
		Property = 6
	}

	/// <summary>
	/// Values are explicit and not in declaration order; Null is 0 and thus the default, and
	/// ExtensionObjectArray lies far outside the 0 to 29 run.
	/// </summary>
	internal enum WatchNodeDataType
	{
		[FieldLabel("Bool")]
		Bool = 1,
		[FieldLabel("Byte")]
		Byte = 3,
		[FieldLabel("ByteString")]
		ByteString = 15,
		[FieldLabel("DataValue")]
		DataValue = 23,
		[FieldLabel("DateTime")]
		DateTime = 13,
		[FieldLabel("DiagnosticInfo")]
		DiagnosticInfo = 25,
		[FieldLabel("Double")]
		Double = 11,
		[FieldLabel("Enumeration")]
		Enumeration = 29,
		[FieldLabel("ExpandedNodeId")]
		ExpandedNodeId = 18,
		[FieldLabel("ExtensionObject")]
		ExtensionObject = 22,
		[FieldLabel("Float")]
		Float = 10,
		[FieldLabel("Guid")]
		Guid = 14,
		[FieldLabel("Int16")]
		Int16 = 4,
		[FieldLabel("Int32")]
		Int32 = 6,
		[FieldLabel("Int64")]
		Int64 = 8,
		[FieldLabel("Integer")]
		Integer = 27,
		[FieldLabel("LocalizedText")]
		LocalizedText = 21,
		[FieldLabel("NodeId")]
		NodeId = 17,
		[FieldLabel("Null")]
		Null = 0,
		[FieldLabel("Number")]
		Number = 26,
		[FieldLabel("QualifiedName")]
		QualifiedName = 20,
		[FieldLabel("SByte")]
		SByte = 2,
		[FieldLabel("StatusCode")]
		StatusCode = 19,
		[FieldLabel("String")]
		String = 12,
		[FieldLabel("UInt16")]
		UInt16 = 5,
		[FieldLabel("UInt32")]
		UInt32 = 7,
		[FieldLabel("UInt64")]
		UInt64 = 9,
		[FieldLabel("UInteger")]
		UInteger = 28,
		[FieldLabel("Variant")]
		Variant = 24,
		[FieldLabel("XmlElement")]
		XmlElement = 16,
		[FieldLabel("ExtensionObjectArray")]
		ExtensionObjectArray = 296
	}
}
