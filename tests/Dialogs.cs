using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Answers the dialogs that the code under test shows on this thread, as a user would: a WinForms
/// timer, which the dialog's own message loop runs, hands each open modal form to the answer.
/// </summary>
static class Dialogs
{
    public static int Shown;

    public static void Answer(Action<Form> answer, Action action)
    {
        Shown = 0;
        var timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                Shown++;
                answer(form);
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// Clicks OK on every message box.
    /// </summary>
    public static void ClickOk(Action action)
    {
        Answer(form => form.Close(), action);
    }
}
