/*
 * Adds extension methods on LicenseManager that report license conditions to the user and that
 * read or change the first License among its read-only sources. Each Show*Notice or Show*Message
 * method checks one condition on the manager. When it holds, the method formats a note and a
 * solution through FormatMessage and hands the text to a DialogText or NoteBox running on its own
 * thread, which the caller waits on with Join. The ShowAll* methods run the three checks in a
 * fixed order. ThrowFrom lets a caller pick an exception from the manager and throws it only when
 * one is returned.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Lorvirix.Licensing;

internal static partial class LicenseExtensions
{
    #region Check

    /// <summary>
    /// A null result from the selector means there is nothing to report, so the call returns
    /// normally; any non-null exception is thrown as it is.
    /// </summary>
    [DebuggerHidden]
    public static void ThrowFrom(this LicenseManager licenseContext, Func<LicenseManager, Exception> selector) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );
        Guard.RequireNotNull( selector, nameof( selector ), false );

        var exception = selector( licenseContext );
        if( exception != null )
            throw exception;
    }

    /// <summary>
    /// Shows the evaluation note in a dialog only when IsTampered reports true; otherwise it does
    /// nothing. The call blocks until the dialog's Show returns, because ShowNotice joins its
    /// thread.
    /// </summary>
    [DebuggerHidden]
    public static void ShowEvaluationNotice(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        if( licenseContext.IsTampered() )
            ShowNotice( licenseContext,
                LicenseExtensionsResources.EvaluationNote,
                LicenseExtensionsResources.EvaluationSolution );
    }

    [DebuggerHidden]
    public static void ShowExpiredNotice(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        if( licenseContext.IsRevoked() )
            ShowNotice( licenseContext,
                    LicenseExtensionsResources.ExpiredNote,
                    LicenseExtensionsResources.ExpiredSolution );
    }

    [DebuggerHidden]
    public static void ShowSupportExpiredNotice(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        if( licenseContext.IsSupportExpired() )
            ShowNotice( licenseContext,
                LicenseExtensionsResources.SupportExpiredNote,
                LicenseExtensionsResources.SupportExpiredSolution );
    }

    /// <summary>
    /// The checks are independent, so zero to three dialogs may appear, in evaluation, expired,
    /// support-expired order, and each blocks until its Show returns.
    /// </summary>
    [DebuggerHidden]
    public static void ShowAllNotices(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        ShowEvaluationNotice( licenseContext );
        ShowExpiredNotice( licenseContext );
        ShowSupportExpiredNotice( licenseContext );
    }

    /// <summary>
    /// Uses the same condition and resources as ShowEvaluationNotice, but the text goes to a
    /// NoteBox through WriteMessage instead of to a dialog.
    /// </summary>
    [DebuggerHidden]
    public static void ShowEvaluationMessage(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        if( licenseContext.IsTampered() )
            WriteMessage( licenseContext,
                LicenseExtensionsResources.EvaluationNote,
                LicenseExtensionsResources.EvaluationSolution );
    }

    [DebuggerHidden]
    public static void ShowExpiredMessage(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        if( licenseContext.IsRevoked() )
            WriteMessage( licenseContext,
                    LicenseExtensionsResources.ExpiredNote,
                    LicenseExtensionsResources.ExpiredSolution );
    }

    [DebuggerHidden]
    public static void ShowSupportExpiredMessage(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        if( licenseContext.IsSupportExpired() )
            WriteMessage( licenseContext,
                LicenseExtensionsResources.SupportExpiredNote,
                LicenseExtensionsResources.SupportExpiredSolution );
    }

    /// <summary>
    /// Runs the three message checks in the same order as ShowAllNotices, writing up to three
    /// framed messages.
    /// </summary>
    [DebuggerHidden]
    public static void ShowAllMessages(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        ShowEvaluationMessage( licenseContext );
        ShowExpiredMessage( licenseContext );
        ShowSupportExpiredMessage( licenseContext );
    }

    [DebuggerHidden]
    private static void ShowNotice(this LicenseManager licenseContext, string note, string solution) {
        var dialog = new DialogText();
        // The Title resource is a format string whose first placeholder receives the owner name.
        dialog.Title = String.Format( CultureInfo.InvariantCulture, LicenseExtensionsResources.Title, licenseContext.GetOwnerName() );
        dialog.Body = FormatMessage( licenseContext, note, solution );
        // The dialog runs on a fresh thread so that its apartment state can be chosen before it
        // starts; the calling thread's apartment is left as it is.
        var thread = new Thread(dialog.Show);
        // A single-threaded apartment is requested only on Windows NT platforms, and the bool
        // returned by TrySetApartmentState is not checked.
        if( Environment.OSVersion.Platform == PlatformID.Win32NT )
            thread.TrySetApartmentState( ApartmentState.STA );
        thread.Start();
        // Join makes the call synchronous: the caller continues only after Show returns.
        thread.Join();
    }

    #endregion

    /// <summary>
    /// Shows a native system-modal warning box with Abort, Retry and Ignore buttons, only on
    /// Windows NT platforms, and passes the button pressed to HandleAnswer.
    /// </summary>
    [DebuggerHidden]
    private static bool ShowMessageBox(string caption, string message) {
        var result = false;
        if( Environment.OSVersion.Platform == PlatformID.Win32NT ) {
            var answer = UserInterop.MessageBoxNative.MessageBoxW( IntPtr.Zero, message, caption,
                UserInterop.MessageBoxNative.MessageBoxFlags.AbortRetryIgnore |
                UserInterop.MessageBoxNative.MessageBoxFlags.IconWarning |
                UserInterop.MessageBoxNative.MessageBoxFlags.SystemModal );
            HandleAnswer( answer );
        }
        return result;
    }

    /// <summary>
    /// Abort ends the process with exit code 1. Retry launches a debugger when none is attached and
    /// then breaks into it. Ignore, or any other answer, returns without effect.
    /// </summary>
    [DebuggerHidden]
    private static void HandleAnswer(UserInterop.MessageBoxNative.MessageBoxResult answer) {
        if( answer == UserInterop.MessageBoxNative.MessageBoxResult.Abort ) {
            Environment.Exit( 1 );
            return;
        }
        if( answer == UserInterop.MessageBoxNative.MessageBoxResult.Retry ) {
            if( !Debugger.IsAttached ) {
                Debugger.Launch();
            }
            Debugger.Break();
        }
    }

    /// <summary>
    /// Picks the contact details by comparing the license key with AboutOptions.Oem: a match
    /// selects the OEM contact and text, anything else selects the default pair. The solution is
    /// itself a format string, with {0} the owner name and {1} the contact. Its result fills slot
    /// {1} of the Message resource, between the note {0} and the contact text {2}.
    /// </summary>
    private static string FormatMessage(LicenseManager licenseContext, string note, string solution) {
        var contact = Strings.Get( 796033790 );
        var contactText = LicenseExtensionsResources.ContactByLorvirix;
        if( licenseContext.GetLicenseKey() == AboutOptions.Oem ) {
            contact = Strings.Get( 796034406 );
            contactText = LicenseExtensionsResources.ContactByOem;
        }

        return String.Format( CultureInfo.InvariantCulture, LicenseExtensionsResources.Message, note, String.Format( CultureInfo.InvariantCulture, solution, licenseContext.GetOwnerName(), contact ), contactText );
    }

    [DebuggerHidden]
    private static void WriteMessage(this LicenseManager licenseContext, string note, string solution) {
        var noteBox = new NoteBox();
        // Frames the text between two rows of 75 dashes, each row with a line break before and
        // after it.
        noteBox.Message = Environment.NewLine + new string( '-', 75 ) + Environment.NewLine
            + FormatMessage( licenseContext, note, solution )
            + Environment.NewLine + new string( '-', 75 ) + Environment.NewLine;
        // Write runs on a separate thread that is joined, so this method returns only after Write
        // finishes.
        var thread = new Thread(noteBox.Write);
        thread.Start();
        thread.Join();
    }

    public static string GetLicenseName(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        // The null-conditional call yields null when no License is among the sources.
        return licenseContext.GetReadOnlySources().OfType<License>().FirstOrDefault()?.GetName();
    }
    public static string GetLicenseDescription(this LicenseManager licenseContext) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        // Like GetLicenseName, this reads only the first License and returns null when there is
        // none.
        return licenseContext.GetReadOnlySources().OfType<License>().FirstOrDefault()?.GetDescription();
    }

    /// <summary>
    /// A null or empty name clears the first License. A name that is ordinally equal to the current
    /// one resets the license. Any other name is checked with SetValue(name), and on Success
    /// SetValue is called again with false as the second argument. Every other outcome throws a
    /// LicenseException carrying the NameIsInvalid message.
    /// </summary>
    public static void ApplyLicenseKey(this LicenseManager licenseContext, string name) {
        Guard.RequireNotNull( licenseContext, nameof( licenseContext ), false );

        var license = licenseContext.GetReadOnlySources().OfType<License>().FirstOrDefault();
        if (String.IsNullOrEmpty(name)) {
            license.Clear();
            return;
        }
        if (String.Equals(license.GetName(), name, StringComparison.Ordinal)) {
            license.Reset();
            return;
        }
        if (license.SetValue(name) == ValidationOutcome.Success) {
            license.SetValue(name, false);
            return;
        }
        throw new LicenseException( typeof(Nullable), null, LicenseExtensionsResources.NameIsInvalid );
    }

    private sealed partial class NoteBox
    {
        /// <summary>
        /// Filled in by WriteMessage before the thread running Write is started.
        /// </summary>
        public string Message;
    }

    private sealed partial class DialogText
    {
        public string Title;
        public string Body;
    }
}
