/// <summary>
/// Passed as the idHook argument of user32 SetWindowsHookEx, so the values are the Win32 WH_*
/// constants.
/// </summary>
internal enum HookType
{
    CallWndProcRet = 12
}
