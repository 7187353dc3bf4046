using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal static class Program
{
    /// <summary>
    /// A projects file given as the first argument is loaded into the tree at start.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        // AssemblyResolverBootstrap has no members; running its static constructor activates the
        // resolver before any dependent assembly loads.
        RuntimeHelpers.RunClassConstructor(typeof(AssemblyResolverBootstrap).TypeHandle);

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // An error report has put its message on the status bar and printed the stack trace
        // before its dialog lookup throws, so the exception is ignored and the message loop goes on.
        Application.ThreadException += (sender, e) =>
        {
        };
        Application.Run(new MainWindow(args.Length > 0 ? args[0] : null));
    }
}
