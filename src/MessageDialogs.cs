/*
 * Shows Windows Forms message boxes after passing caption and text through Localizer.Translate,
 * and returns the pressed button as a DialogOutcome. Each overload without an owner calls
 * MessageBox.Show directly. Each overload with an owner sends the same call through ShowCentered,
 * which keeps a CallWndProcRet hook subscription open for as long as the box is shown. While that
 * hook is active, CenterOnOwner reads each reported message and, on message 5, moves the reported
 * window so it sits centered over the owner, with negative coordinates clamped to zero. The
 * project enums DialogButtons, DialogIcon, DialogDefaultButton and DialogOutcome are converted to
 * and from the MessageBox enums by plain numeric casts.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Keeps no fields. Everything centering needs lives in the hook subscription and in the owner
/// captured by its callback.
/// </summary>
internal static class MessageDialogs
{
    /// <summary>
    /// No caption and no owner are passed, so this box is not centered. The DialogResult is cast to
    /// DialogOutcome, which gives the right answer only if both enums use the same numeric values.
    /// </summary>
    public static DialogOutcome ShowMessage(string text)
    {
        // Translation happens before the call so the box shows the localized string; every
        // overload here passes null as the second argument to Localizer.Translate.
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text);
    }

    /// <summary>
    /// Like the single-text form, but the owner goes both to MessageBox and to ShowCentered, so the
    /// box is placed over that owner's window rectangle.
    /// </summary>
    public static DialogOutcome ShowMessage(IWin32Window owner, string text)
    {
        text = Localizer.Translate(text, null);

        // The lambda captures text after it has been translated. ShowCentered invokes it only once
        // its hook is in place, so the messages the box receives while open reach CenterOnOwner.
        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text));
    }

    /// <summary>
    /// MessageBox.Show takes text first and caption second, the reverse of this method's parameter
    /// order, and the call below swaps them to match.
    /// </summary>
    public static DialogOutcome ShowMessage(string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption);
    }

    public static DialogOutcome ShowMessage(IWin32Window owner, string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption));
    }

    /// <summary>
    /// DialogButtons is cast straight to MessageBoxButtons. A value with no MessageBoxButtons
    /// counterpart is passed on unchanged rather than rejected here.
    /// </summary>
    public static DialogOutcome ShowMessage(string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption, (MessageBoxButtons)buttons);
    }

    public static DialogOutcome ShowMessage(IWin32Window owner, string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption, (MessageBoxButtons)buttons));
    }

    /// <summary>
    /// DialogIcon is likewise cast by number to MessageBoxIcon.
    /// </summary>
    public static DialogOutcome ShowMessage(string caption, string text, DialogButtons buttons, DialogIcon icon)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon);
    }

    public static DialogOutcome ShowMessage(IWin32Window owner, string caption, string text, DialogButtons buttons, DialogIcon icon)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon));
    }

    /// <summary>
    /// Fullest non-owner overload: all three project enums are cast numerically to their MessageBox
    /// counterparts.
    /// </summary>
    public static DialogOutcome ShowMessage(string caption, string text, DialogButtons buttons, DialogIcon icon, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon, (MessageBoxDefaultButton)defaultButton);
    }

    public static DialogOutcome ShowMessage(IWin32Window owner, string caption, string text, DialogButtons buttons, DialogIcon icon, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon, (MessageBoxDefaultButton)defaultButton));
    }

    /// <summary>
    /// Error boxes default to a single OK button and the Error icon. With no caption argument, the
    /// title is Application.ProductName, which is not passed through Localizer.
    /// </summary>
    public static DialogOutcome ShowError(string text)
    {
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, Application.ProductName,
            MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Owned error box; the caption is again the untranslated product name.
    /// </summary>
    public static DialogOutcome ShowError(IWin32Window owner, string text)
    {
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, Application.ProductName,
                MessageBoxButtons.OK, MessageBoxIcon.Error));
    }

    public static DialogOutcome ShowError(string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static DialogOutcome ShowError(IWin32Window owner, string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                MessageBoxButtons.OK, MessageBoxIcon.Error));
    }

    /// <summary>
    /// The caller chooses the buttons while the Error icon stays fixed.
    /// </summary>
    public static DialogOutcome ShowError(string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Error);
    }

    public static DialogOutcome ShowError(IWin32Window owner, string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Error));
    }

    /// <summary>
    /// MessageBoxIcon.None is passed because MessageBox.Show has no overload that takes buttons and
    /// a default button without an icon, so this box shows no icon.
    /// </summary>
    public static DialogOutcome ShowMessage(string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.None, (MessageBoxDefaultButton)defaultButton);
    }

    public static DialogOutcome ShowMessage(IWin32Window owner, string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.None, (MessageBoxDefaultButton)defaultButton));
    }

    /// <summary>
    /// Information boxes follow the error pattern, with OK and MessageBoxIcon.Information as the
    /// defaults and the product name as the caption.
    /// </summary>
    public static DialogOutcome ShowInformation(string text)
    {
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, Application.ProductName,
            MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static DialogOutcome ShowInformation(IWin32Window owner, string text)
    {
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, Application.ProductName,
                MessageBoxButtons.OK, MessageBoxIcon.Information));
    }

    public static DialogOutcome ShowInformation(string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static DialogOutcome ShowInformation(IWin32Window owner, string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                MessageBoxButtons.OK, MessageBoxIcon.Information));
    }

    public static DialogOutcome ShowInformation(string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Information);
    }

    public static DialogOutcome ShowInformation(IWin32Window owner, string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Information));
    }

    /// <summary>
    /// Error box with buttons and default button chosen by the caller; only the icon is fixed.
    /// </summary>
    public static DialogOutcome ShowError(string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Error, (MessageBoxDefaultButton)defaultButton);
    }

    public static DialogOutcome ShowError(IWin32Window owner, string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Error, (MessageBoxDefaultButton)defaultButton));
    }

    /// <summary>
    /// Warning boxes mirror the error and information sets, using MessageBoxIcon.Warning.
    /// </summary>
    public static DialogOutcome ShowWarning(string text)
    {
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, Application.ProductName,
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static DialogOutcome ShowWarning(IWin32Window owner, string text)
    {
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, Application.ProductName,
                MessageBoxButtons.OK, MessageBoxIcon.Warning));
    }

    public static DialogOutcome ShowWarning(string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static DialogOutcome ShowWarning(IWin32Window owner, string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                MessageBoxButtons.OK, MessageBoxIcon.Warning));
    }

    public static DialogOutcome ShowWarning(string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Warning);
    }

    public static DialogOutcome ShowWarning(IWin32Window owner, string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Warning));
    }

    /// <summary>
    /// Information box with buttons and default button chosen by the caller.
    /// </summary>
    public static DialogOutcome ShowInformation(string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Information, (MessageBoxDefaultButton)defaultButton);
    }

    public static DialogOutcome ShowInformation(IWin32Window owner, string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Information, (MessageBoxDefaultButton)defaultButton));
    }

    /// <summary>
    /// Questions default to Yes and No buttons with the Question icon, so callers compare the
    /// result against the DialogOutcome values cast from DialogResult.Yes and DialogResult.No.
    /// </summary>
    public static DialogOutcome ShowQuestion(string text)
    {
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, Application.ProductName,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public static DialogOutcome ShowQuestion(IWin32Window owner, string text)
    {
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, Application.ProductName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question));
    }

    public static DialogOutcome ShowQuestion(string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public static DialogOutcome ShowQuestion(IWin32Window owner, string caption, string text)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question));
    }

    /// <summary>
    /// The caller can replace YesNo with any DialogButtons value; only the Question icon is fixed.
    /// </summary>
    public static DialogOutcome ShowQuestion(string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Question);
    }

    public static DialogOutcome ShowQuestion(IWin32Window owner, string caption, string text, DialogButtons buttons)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Question));
    }

    /// <summary>
    /// Warning box with buttons and default button chosen by the caller.
    /// </summary>
    public static DialogOutcome ShowWarning(string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return (DialogOutcome)MessageBox.Show(text, caption,
            (MessageBoxButtons)buttons, MessageBoxIcon.Warning, (MessageBoxDefaultButton)defaultButton);
    }

    public static DialogOutcome ShowWarning(IWin32Window owner, string caption, string text, DialogButtons buttons, DialogDefaultButton defaultButton)
    {
        caption = Localizer.Translate(caption, null);
        text = Localizer.Translate(text, null);

        return ShowCentered(
            owner,
            () => MessageBox.Show(owner, text, caption,
                (MessageBoxButtons)buttons, MessageBoxIcon.Warning, (MessageBoxDefaultButton)defaultButton));
    }

    /// <summary>
    /// Runs for every window message the hook reports while the box is open; only messages equal
    /// to 5 cause a move, and all others are ignored. hwnd is the handle of the window being
    /// moved.
    /// </summary>
    private static void CenterOnOwner(IWin32Window owner, IntPtr lParam)
    {
        // lParam is read as a CWPRETSTRUCT copied out of unmanaged memory; block.hwnd and
        // block.message come from that copy.
        CWPRETSTRUCT block = (CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
        if (block.message == 5u)
        {
            // The owner's rectangle is fetched again on every matching message, so if the owner
            // has moved since the box opened, its latest position is used.
            Rectangle ownerRect = Rectangle.Empty;
            WindowNative.GetWindowRectangle(owner.Handle, ref ownerRect);

            Point center = Point.Empty;
            // The code treats Width and Height as the right and bottom edges, so the owner's real
            // width is Width - X. Example: an owner spanning X=100 to a right edge of 900 gives
            // 100 + (900 - 100) / 2 = 500 as the horizontal center.
            center.X = ownerRect.X + (ownerRect.Width - ownerRect.X) / 2;
            center.Y = ownerRect.Y + (ownerRect.Height - ownerRect.Y) / 2;

            Rectangle dialogRect = Rectangle.Empty;
            WindowNative.GetWindowRectangle(block.hwnd, ref dialogRect);
            // The same edge-to-size conversion applies to the dialog: a box whose left is 0 and
            // right edge is 300 is 300 wide.
            int width = dialogRect.Width - dialogRect.X;
            int height = dialogRect.Height - dialogRect.Y;

            Point location = Point.Empty;
            // Continuing the example, 500 - 300 / 2 = 350 places the dialog's left edge so its
            // middle lines up with the owner's. Integer division drops the half pixel on odd
            // sizes.
            location.X = center.X - width / 2;
            location.Y = center.Y - height / 2;

            // Negative positions are clamped to 0. For example, a 600-wide box over an owner
            // centered at 200 would start at -100 and is moved to 0. Only the low side is clamped;
            // the right and bottom edges are not limited.
            dialogRect.X = location.X < 0 ? 0 : location.X;
            dialogRect.Y = location.Y < 0 ? 0 : location.Y;
            // From here Width and Height hold real sizes rather than edges, and MoveWindowRect
            // receives them together with the new X and Y.
            dialogRect.Width = width;
            dialogRect.Height = height;
            WindowNative.MoveWindowRect(block.hwnd, dialogRect, false);
        }
    }

    /// <summary>
    /// Wraps one show call in a hook subscription. The using block disposes the subscription
    /// whether show returns or throws, so the centering callback is active only while this box is
    /// up.
    /// </summary>
    private static DialogOutcome ShowCentered(IWin32Window owner, Func<DialogResult> show)
    {
        // Of the hook's three arguments only lParam is used. The owner is captured so that
        // CenterOnOwner can measure it on each callback.
        using (HookSubscription.Create(HookType.CallWndProcRet,
            (code, wParam, lParam) => CenterOnOwner(owner, lParam)))
        {
            // The result is cast inside the using block, so the hook is removed only after the box
            // has closed and its result is in hand.
            return (DialogOutcome)show();
        }
    }
}
