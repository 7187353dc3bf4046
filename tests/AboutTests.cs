using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

public class AboutTests
{
    /// <summary>
    /// The main window passes no name of its own (its title is hidden), so the dialog shows
    /// the name and version the started program's assembly declares. The program is started as
    /// the user starts it, through Program.Main, since the dialog reads the entry assembly.
    /// </summary>
    [Fact]
    public void AboutShowsProductNameAndVersion()
    {
        Assembly program = typeof(MainWindow).Assembly;
        Thread thread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(program.Location));
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        Form main = null;
        Assert.True(StandInServer.WaitUntil(() => (main = OpenForm("MainWindow")) != null, 30000));
        try
        {
            ToolStripItem about = (ToolStripItem)typeof(MainWindow).GetField("copyButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            // The click returns once the modal dialog has closed.
            Task click = Task.Run(() => main.Invoke(new Action(about.PerformClick)));
            Form view = null;
            Assert.True(StandInServer.WaitUntil(() => (view = OpenForm("AboutView")) != null));
            string[] shown = (string[])view.Invoke(new Func<string[]>(() =>
            {
                string[] texts = { view.Text, Shown(view, "productNameLabel"), Shown(view, "productInfoLabel") };
                view.Close();
                return texts;
            }));
            Assert.True(click.Wait(10000));

            string name = program.GetCustomAttribute<AssemblyProductAttribute>().Product;
            string version = program.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            Assert.EndsWith(" " + name, shown[0]);
            Assert.Equal(name, shown[1]);
            Assert.StartsWith("<" + name + " ><><" + version + ">", shown[2]);
        }
        finally
        {
            main.Invoke(new Action(main.Close));
            Assert.True(thread.Join(10000));
        }
    }

    private static Form OpenForm(string typeName)
    {
        return Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(form => form.GetType().Name == typeName && form.Visible);
    }

    /// <summary>
    /// The label's text, or null when it is hidden.
    /// </summary>
    private static string Shown(Form view, string name)
    {
        Control label = view.Controls.Find(name, true).Single();
        return label.Visible ? label.Text : null;
    }
}
