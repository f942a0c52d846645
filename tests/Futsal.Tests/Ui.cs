using System;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Drives the program's forms as a player would: key events, and the private state a screen
/// shows. Dialogs that open meanwhile are answered by a timer inside their modal loop.
/// </summary>
internal static class Ui
{
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static void Press(Control control, Keys key)
    {
        KeyEventArgs args = new KeyEventArgs(key);
        typeof(Control).GetMethod("OnKeyDown", Any).Invoke(control, new object[] { args });
        typeof(Control).GetMethod("OnKeyUp", Any).Invoke(control, new object[] { args });
    }

    public static object Call(object target, string method, params object[] args)
    {
        Type type = target.GetType();
        while (type.GetMethod(method, Any | BindingFlags.DeclaredOnly) == null)
        {
            type = type.BaseType;
        }
        try
        {
            return type.GetMethod(method, Any | BindingFlags.DeclaredOnly).Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    public static T Get<T>(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, Any);
            if (info != null)
            {
                return (T)info.GetValue(target);
            }
        }
        throw new MissingFieldException(field);
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, Any).SetValue(target, value);
    }

    /// <summary>
    /// Answers every dialog that opens while the action runs: a text box gets the text, then the
    /// answer's button is pressed (OK unless given). Returns the texts of the dialogs seen.
    /// </summary>
    public static System.Collections.Generic.List<string> AnswerDialogs(Form owner, string text, Action action)
    {
        return AnswerDialogs(owner, text, DialogResult.OK, action);
    }

    public static System.Collections.Generic.List<string> AnswerDialogs(Form owner, string text, DialogResult answer, Action action)
    {
        return AnswerDialogs(owner, text, new[] { answer }, action);
    }

    /// <summary>
    /// The answers go to the dialogs in the order they open; the last one answers the rest.
    /// </summary>
    public static System.Collections.Generic.List<string> AnswerDialogs(Form owner, string text, DialogResult[] answers, Action action)
    {
        var seen = new System.Collections.Generic.List<string>();
        Timer timer = new Timer();
        timer.Interval = 50;
        timer.Tick += (sender, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form == owner || !form.Visible)
                {
                    continue;
                }
                seen.Add(form.GetType().Name + ":" + Texts(form));
                DialogResult answer = answers[Math.Min(seen.Count - 1, answers.Length - 1)];
                Button press = null;
                foreach (Control control in form.Controls)
                {
                    if (control is TextBox)
                    {
                        control.Text = text;
                    }
                    if (control is Button && control.Text == answer.ToString())
                    {
                        press = (Button)control;
                    }
                }
                // The button a player would press, where the dialog has one.
                if (press != null)
                {
                    press.PerformClick();
                }
                if (form.Visible)
                {
                    form.DialogResult = answer;
                    form.Close();
                }
                break;
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Stop();
        }
        return seen;
    }

    private static string Texts(Control control)
    {
        string text = control.Text;
        // Mono's message box draws its text itself and keeps it in a field.
        foreach (FieldInfo field in control.GetType().GetFields(Any | BindingFlags.DeclaredOnly))
        {
            if (field.FieldType == typeof(string))
            {
                text += "|" + field.GetValue(control);
            }
        }
        foreach (Control child in control.Controls)
        {
            text += "|" + Texts(child);
        }
        return text;
    }
}
