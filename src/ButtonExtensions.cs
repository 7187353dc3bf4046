/*
 * Turns the Windows elevation shield on a button on or off by sending the native BCM_SETSHIELD
 * message.
 */
using System;
using System.Windows.Forms;

internal static class ButtonExtensions
{
    public static void SetShieldIcon(this Button button, bool visible)
    {
        Guard.RequireNotNull(button, nameof(button), false);

        const int BCM_SETSHIELD = 0x1600 | 12;

        // Only system-drawn buttons show the shield.
        button.FlatStyle = FlatStyle.System;

        WindowNative.SendMessage(button.Handle, BCM_SETSHIELD, IntPtr.Zero, (IntPtr)(visible ? 1 : 0));
    }
}
