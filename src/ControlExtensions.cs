/*
 * Extension methods for WinForms controls: walking a control's descendants, translating their
 * captions through Localizer.Translate, and turning redraw off and on by sending message 0xb to
 * the control's handle. EnumerateDescendants yields the nested control tree, with DataGridView
 * columns, and then the ToolStripItem fields of a root Form or UserControl. TranslateControlTree
 * passes the root and each yielded object to TranslateItem. SuspendRedraw and ResumeRedraw bracket
 * bulk changes, and ResumeRedraw also repaints. The visibility methods pass straight to two static
 * delegates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

internal static class ControlExtensions
{
    /// <summary>
    /// Delegate that TestVisible invokes; TestVisible adds no check of its own, so null handling is
    /// whatever this delegate does.
    /// </summary>
    private static readonly Func<Control, bool> VisibilityTester;

    /// <summary>
    /// Delegate that ApplyVisibility invokes with the control and the wanted state.
    /// </summary>
    private static readonly Action<Control, bool> VisibilityApplier;

    public static bool TestVisible(this Control control)
    {
        return VisibilityTester.Invoke(control);
    }

    /// <summary>
    /// Example: a Form holding a GroupBox with a Button, plus a ToolStripMenuItem field, yields the
    /// GroupBox, then the Button, then the menu item. The Form itself is not yielded, and tool
    /// strip items come only from the root's fields, not from nested UserControls.
    /// </summary>
    public static IEnumerable<object> EnumerateDescendants(this Control control)
    {
        foreach (object item in EnumerateControlTree(control))
        {
            yield return item;
        }

        foreach (object item in EnumerateToolStripItems(control))
        {
            yield return item;
        }
    }

    /// <summary>
    /// The root is translated before its descendants. Every caption goes through Localizer.Translate
    /// once per call, so calling this twice sends already translated text back through Translate.
    /// </summary>
    public static void TranslateControlTree(this Control control)
    {
        // The root also goes through TranslateItem, but a root UserControl or Panel matches no
        // branch there and keeps its Text.
        TranslateItem(control);
        foreach (object current in EnumerateDescendants(control))
        {
            TranslateItem(current);
        }
    }

    public static void ResumeRedraw(this Control control)
    {
        // Checked before Handle is read; reading Handle creates the window handle if it does not
        // exist yet.
        Guard.RequireNotNull(control, "control", false);
        Message message = Message.Create(control.Handle, 0xb, (IntPtr)1, IntPtr.Zero);
        NativeWindow.FromHandle(control.Handle).DefWndProc(ref message);
        // Invalidate(true) also marks child controls, since none of them painted while redraw was
        // off.
        control.Invalidate(true);
    }

    public static void ApplyVisibility(this Control control, bool visible)
    {
        VisibilityApplier.Invoke(control, visible);
    }

    public static void SuspendRedraw(this Control control)
    {
        Guard.RequireNotNull(control, "control", false);
        // Apart from the method names, the only difference from ResumeRedraw is that this message
        // carries wParam zero instead of one. Nothing is invalidated here.
        Message message = Message.Create(control.Handle, 0xb, IntPtr.Zero, IntPtr.Zero);
        NativeWindow.FromHandle(control.Handle).DefWndProc(ref message);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    internal static void DebugLog(string message, string category)
    {
    }

    private static IEnumerable<object> EnumerateToolStripItems(object source)
    {
        // Only a Form or UserControl is scanned; for any other control the sequence is empty.
        if (!(source is Form || source is UserControl))
        {
            yield break;
        }

        // Instance fields of any visibility declared on the runtime type; private fields of base
        // types are not returned by this call.
        FieldInfo[] fields = source.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        IEnumerable<FieldInfo> itemFields = fields
            .Select(field => new Pair2<FieldInfo, Type>(field, field.FieldType))
            .Where(pair => typeof(ToolStripItem).IsAssignableFrom(pair.GetSecond()))
            .Select(pair => pair.GetFirst());
        foreach (FieldInfo field in itemFields)
        {
            Component component = (Component)field.GetValue(source);
            // A field declared as a ToolStripItem can still hold null, which fails this test and
            // is skipped.
            if (component is ToolStripItem)
            {
                yield return component;
            }
        }
    }

    private static IEnumerable<object> EnumerateControlTree(Control control)
    {
        IEnumerable<object> columns = null;
        // A grid's columns come before its child controls, and the recursion below treats nested
        // grids the same way.
        DataGridView dataGridView = control as DataGridView;
        if (dataGridView != null)
        {
            columns = EnumerateColumns(dataGridView);
        }

        if (columns != null)
        {
            foreach (object column in columns)
            {
                yield return column;
            }
        }

        // Depth-first pre-order: each child is yielded before its own descendants.
        foreach (Control child in control.Controls)
        {
            yield return child;
            foreach (object item in EnumerateControlTree(child))
            {
                yield return item;
            }
        }
    }

    private static IEnumerable<object> EnumerateColumns(DataGridView grid)
    {
        return grid.Columns.Cast<object>();
    }

    private static void TranslateItem(object target)
    {
        // Checks run in order and the first match wins; targets of other types, such as TextBox or
        // Panel, are left unchanged.
        Control control = target as Control;
        Form form;
        if ((form = (control as Form)) != null)
        {
            form.Text = Localizer.Translate(form.Text, null);
            return;
        }
        DataGridViewColumn column;
        if ((column = (target as DataGridViewColumn)) != null)
        {
            column.HeaderText = Localizer.Translate(column.HeaderText, null);
            return;
        }
        GroupBox groupBox;
        if ((groupBox = (control as GroupBox)) != null)
        {
            groupBox.Text = Localizer.Translate(groupBox.Text, null);
            return;
        }
        ToolStripItem item;
        if ((item = (target as ToolStripItem)) != null)
        {
            // A tool strip item gets both its caption and its tooltip translated.
            item.Text = Localizer.Translate(item.Text, null);
            item.ToolTipText = Localizer.Translate(item.ToolTipText, null);
            return;
        }
        // CheckBox and RadioButton derive from ButtonBase rather than Button, so they need their
        // own branches below.
        Button button;
        if ((button = (control as Button)) != null)
        {
            button.Text = Localizer.Translate(button.Text, null);
            return;
        }
        CheckBox checkBox;
        if ((checkBox = (control as CheckBox)) != null)
        {
            checkBox.Text = Localizer.Translate(checkBox.Text, null);
            return;
        }
        RadioButton radioButton;
        if ((radioButton = (control as RadioButton)) != null)
        {
            radioButton.Text = Localizer.Translate(radioButton.Text, null);
            return;
        }
        Label label;
        if ((label = (control as Label)) != null)
        {
            label.Text = Localizer.Translate(label.Text, null);
            return;
        }
        TabPage tabPage;
        if ((tabPage = (control as TabPage)) != null)
        {
            tabPage.Text = Localizer.Translate(tabPage.Text, null);
        }
    }
}
