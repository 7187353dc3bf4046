/*
 * Runs a program through the shell with the runas verb, so Windows asks for elevation. It then
 * waits for the program and returns true only for exit code 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

internal static class ProcessLauncher
{
    public static bool RunElevated(string name, IEnumerable<string> arguments)
    {
        // Windows error returned when the user declines the elevation prompt; that case returns
        // false.
        const int ERROR_CANCELLED = 1223;

        // Falls back to the command file name, then to this process's own executable.
        var filePath = FileLocator.ResolveFile(name.Trim('.')) ??
                       ApplicationPathProvider.GetCommandFileName() ??
                       Process.GetCurrentProcess().MainModule.FileName;
        var startInfo = new ProcessStartInfo()
        {
            FileName = filePath,
            WorkingDirectory = Environment.CurrentDirectory,
            UseShellExecute = true,
            Verb = "runas",
        };

        startInfo.Arguments = String.Join(" ", arguments);

        try
        {
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();

                return (process.ExitCode == 0);
            }
        }
        catch (Win32Exception x) when (x.NativeErrorCode == ERROR_CANCELLED)
        {
            return false;
        }
    }
}
