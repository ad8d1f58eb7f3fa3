/*
 * Gives the tests a thread for window code, an automatic answerer for modal dialogs, reflective
 * access to private fields, properties and methods, a wait that pumps messages, and temporary
 * files. Ui.Run hosts each window session on a fresh STA thread, and AnswerDialogs and WaitFor
 * only act while messages are pumped on that thread. The assembly attribute turns off parallel
 * runs because the tests share process-wide state: settings, registry, current directory and open
 * forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs window code on its own STA thread, answers the dialogs it opens, reaches private members.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Covers every member kind, so private and static members are found too. Private members
        /// of base classes still need the type walk in Get, Set and Call.
        /// </summary>
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Each thread has its own answerer. A new Run thread starts without one, and a later
        /// AnswerDialogs call on the same thread disposes the previous timer.
        /// </summary>
        [ThreadStatic] private static System.Windows.Forms.Timer answerer;

        /// <summary>
        /// An exception on the window thread is caught, then rethrown here wrapped, so it fails
        /// this test. A session that runs longer than 60 s fails with a message.
        /// </summary>
        public static void Run(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "window code did not finish");
            if (error != null)
                throw new Exception("on the window thread: " + error.Message, error);
        }

        /// <summary>Every modal dialog that opens from now on (until the next call) gets <paramref name="answer"/>, after
        /// <paramref name="fill"/> has seen it; the list returned gets the text of each dialog (a message box's message, a
        /// form's type name).</summary>
        public static List<string> AnswerDialogs(DialogResult answer, Action<Form> fill = null)
        {
            var seen = new List<string>();
            if (answerer != null) answerer.Dispose();
            // A WinForms timer ticks only while this thread pumps messages, which happens inside a
            // modal dialog's own loop or in WaitFor. Every 50 ms it looks at all modal, visible
            // forms.
            var timer = answerer = new System.Windows.Forms.Timer { Interval = 50 };
            bool answering = false;
            timer.Tick += (s, e) =>
            {
                // Guards against a tick nested inside fill or inside a dialog's closing, which
                // could record the same dialog twice.
                if (answering) return;
                answering = true;
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    // A form type with a msgbox_text field is recorded by that text, and any other
                    // by its type name. Setting DialogResult closes a modal form with that result;
                    // this is skipped when fill has already closed the form.
                    var message = form.GetType().GetField("msgbox_text", All);
                    seen.Add(message != null ? (string)message.GetValue(form) : form.GetType().Name);
                    if (fill != null) fill(form);
                    if (form.Visible) form.DialogResult = answer;
                }
                answering = false;
            };
            timer.Start();
            return seen;
        }

        public static T Get<T>(object target, string name)
        {
            // A Type target reads a static member. At each level, from the actual type up through
            // its bases, fields are tried before properties.
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, All);
                if (field != null) return (T)field.GetValue(instance);
                PropertyInfo property = type.GetProperty(name, All);
                if (property != null) return (T)property.GetValue(instance, null);
            }
            throw new MissingMemberException(name);
        }

        public static void Set(object target, string name, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, All);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingMemberException(name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            for (; type != null; type = type.BaseType)
            {
                // Invokes the first method that has the name, the same argument count, and
                // parameter types that accept each non-null argument; a null argument matches any
                // parameter. For example, 35.0 is a boxed double, so only a double or object
                // parameter accepts it. TargetInvocationException is unwrapped so the test sees
                // the handler's own exception.
                MethodInfo method = type.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length
                    && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
                if (method != null)
                {
                    try { return method.Invoke(instance, args); }
                    catch (TargetInvocationException ex) { throw ex.InnerException; }
                }
            }
            throw new MissingMethodException(name);
        }

        /// <summary>Pumps the window messages until <paramref name="done"/> holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> done, int milliseconds = 10000)
        {
            // Returns true as soon as done holds, checked before the first pump, or false once the
            // time is up. Each round pumps pending messages and sleeps 20 ms.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            // Depth first: each child is followed by its descendants, and the parent itself is
            // left out.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        public static string TempFolder()
        {
            // A new GUID-named folder under the temp path, so each call gives an empty folder.
            string folder = Path.Combine(Path.GetTempPath(), "games-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string WriteFile(string folder, string relativePath, string text = "x")
        {
            string path = Path.Combine(folder, relativePath);
            // Parent folders in relativePath are created first. The file holds "x" by default.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }
    }
}
