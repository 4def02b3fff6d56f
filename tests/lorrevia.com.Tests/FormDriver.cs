using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace lorrevia.com.Tests
{
    /// <summary>
    /// Runs a form on a UI thread of its own (under Xvfb) and answers the dialogs it opens, in
    /// order, with the handlers a step gives.
    /// </summary>
    internal sealed class FormDriver : IDisposable
    {
        private readonly Thread m_Thread;
        private readonly ManualResetEvent m_Shown = new ManualResetEvent(false);
        private readonly Queue<Action<Form>> m_Handlers = new Queue<Action<Form>>();
        private readonly HashSet<Form> m_Handling = new HashSet<Form>();
        private Exception m_Error;
        private volatile bool m_Closing;

        public Form Form { get; private set; }

        /// <summary>
        /// The texts of the message boxes shown, in order.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        public FormDriver(Func<Form> inCreate)
        {
            m_Thread = new Thread(() =>
            {
                this.Form = inCreate();
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += doAnswerDialogs;
                timer.Start();
                this.Form.Shown += (s, e) => m_Shown.Set();
                Application.Run(this.Form);
                timer.Dispose();
            });
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.Start();
            Assert.True(m_Shown.WaitOne(60000), "The form was not shown");
        }

        /// <summary>
        /// Runs a step on the UI thread; the dialogs it opens are answered by the handlers.
        /// </summary>
        public void Do(Action<Form> inStep, params Action<Form>[] inDialogHandlers)
        {
            lock (m_Handlers)
            {
                m_Handlers.Clear();
                foreach (var handler in inDialogHandlers)
                {
                    m_Handlers.Enqueue(handler);
                }
            }
            m_Error = null;
            var done = new ManualResetEvent(false);
            this.Form.BeginInvoke(new Action(() =>
            {
                try
                {
                    inStep(this.Form);
                }
                catch (Exception ex)
                {
                    m_Error = ex;
                }
                finally
                {
                    done.Set();
                }
            }));
            Assert.True(done.WaitOne(120000), "The step did not end");
            if (m_Error != null)
            {
                throw new Exception("Step failed", m_Error);
            }
            lock (m_Handlers)
            {
                Assert.True(m_Handlers.Count == 0, m_Handlers.Count + " dialogs did not open; messages: " + string.Join(" | ", this.Messages));
            }
        }

        private void doAnswerDialogs(object sender, EventArgs e)
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (dialog == this.Form || !dialog.Visible || !dialog.Modal || m_Handling.Contains(dialog))
                {
                    continue;
                }
                m_Handling.Add(dialog);
                string text = (string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog);
                if (text != null)
                {
                    this.Messages.Add(text);
                }
                Action<Form> handler = null;
                lock (m_Handlers)
                {
                    if (m_Handlers.Count > 0)
                    {
                        handler = m_Handlers.Dequeue();
                    }
                }
                if (m_Closing || handler == null)
                {
                    if (!m_Closing)
                    {
                        this.Messages.Add("Unexpected dialog: " + dialog.Text);
                    }
                    handler = Answer(m_Closing ? DialogResult.OK : DialogResult.Cancel);
                }
                // Posted, not run here: a handler that opens another dialog needs this timer to
                // tick again meanwhile.
                dialog.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        handler(dialog);
                    }
                    catch (Exception ex)
                    {
                        m_Error = ex;
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                    finally
                    {
                        m_Handling.Remove(dialog);
                    }
                }));
            }
        }

        /// <summary>
        /// Answers a message box.
        /// </summary>
        public static Action<Form> Answer(DialogResult inResult)
        {
            return dialog => dialog.DialogResult = inResult;
        }

        public static T Find<T>(Control inParent, string inName) where T : Control
        {
            return (T)inParent.Controls.Find(inName, true).Single();
        }

        /// <summary>
        /// A menu item of the form's main menu by its texts, e.g. "Edit(&amp;E)", "Add Object...".
        /// </summary>
        public static ToolStripMenuItem Menu(Form inForm, params string[] inTexts)
        {
            ToolStripItemCollection items = inForm.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in inTexts)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        public void Dispose()
        {
            // Every question on the way out is answered OK.
            m_Closing = true;
            if (this.Form != null && m_Thread.IsAlive)
            {
                this.Form.BeginInvoke(new Action(() => this.Form.Close()));
                m_Thread.Join(30000);
            }
        }
    }
}
