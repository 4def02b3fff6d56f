using System;
using System.Windows.Forms;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The base of the forms of a Windows Forms program: the wait cursor, and the numbered
    /// messages of the program's resource shown in a MessageBox with the form's title.
    /// The first form made with (systemCD, resource) gives the system code and resource to every
    /// form of the program, also to the forms made with (), and makes the program's log writer.
    /// </summary>
    public class FormBase : Form
    {
        /// <summary>
        /// The generic message for an exception; its one value is the exception text.
        /// </summary>
        private const int c_ExceptionMessageCD = 9999;

        private static string s_SystemCD = null;
        private static ResourceBase s_Resource = null;
        private static BRGLogWriter s_BRGLogWriter = null;

        /// <summary>
        /// True while an exception message is shown, so that timer ticks meanwhile do not stack
        /// more message boxes on it.
        /// </summary>
        private static bool s_ShowingException = false;

        /// <summary>
        /// How many SetCursorWait calls are not yet matched by SetCursorNormal.
        /// </summary>
        private int m_CursorWaitCount = 0;

        /// <summary>
        /// A form that uses the system code and resource of the program's first form (dialogs and
        /// the designer).
        /// </summary>
        public FormBase()
        {
        }

        /// <summary>
        /// The program's main form: the first one keeps inSystemCD and inResource for every form
        /// of the program and makes the module's log writer (the first writer made becomes
        /// BRGLogWriter.FirstBRGLogWriter).
        /// </summary>
        public FormBase(string inSystemCD, ResourceBase inResource)
        {
            if (s_Resource == null)
            {
                s_SystemCD = inSystemCD;
                s_Resource = inResource;
                s_BRGLogWriter = new BRGLogWriter(inSystemCD, inResource.ModuleName);
            }
        }

        /// <summary>
        /// Shows the wait cursor on this form. Calls nest: the cursor returns only when every
        /// call is matched by SetCursorNormal.
        /// </summary>
        public void SetCursorWait()
        {
            m_CursorWaitCount++;
            if (m_CursorWaitCount == 1)
            {
                this.Cursor = Cursors.WaitCursor;
            }
        }

        /// <summary>
        /// Ends one SetCursorWait; the last one brings back the normal cursor.
        /// </summary>
        public void SetCursorNormal()
        {
            if (m_CursorWaitCount == 0)
            {
                return;
            }
            m_CursorWaitCount--;
            if (m_CursorWaitCount == 0)
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows message inMessageCD of the program's resource with inValues put in, and returns
        /// the button the user chose.
        /// </summary>
        public DialogResult ResultMessage(MessageBoxButtons inButtons, MessageBoxIcon inIcon, int inMessageCD, params string[] inValues)
        {
            return MessageBox.Show(this, s_Resource.GetMessage(inMessageCD, inValues), this.Text, inButtons, inIcon);
        }

        /// <summary>
        /// Shows message inMessageCD as an error (OK button).
        /// </summary>
        public void ErrorMessage(int inMessageCD, params string[] inValues)
        {
            ResultMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, inMessageCD, inValues);
        }

        /// <summary>
        /// Shows message inMessageCD as information (OK button).
        /// </summary>
        public void InformationMessage(int inMessageCD, params string[] inValues)
        {
            ResultMessage(MessageBoxButtons.OK, MessageBoxIcon.Information, inMessageCD, inValues);
        }

        /// <summary>
        /// Writes the exception to the program's log as error 9999 and shows it as error 9999.
        /// While one exception message is shown, further ones are only logged.
        /// </summary>
        public void ExceptionMessage(Exception inException)
        {
            string text = UserException.GetExceptionMessage(inException);
            s_BRGLogWriter.WriteLogErrorMessage(null, null, s_Resource, c_ExceptionMessageCD, text);

            if (s_ShowingException)
            {
                return;
            }
            s_ShowingException = true;
            try
            {
                ErrorMessage(c_ExceptionMessageCD, text);
            }
            finally
            {
                s_ShowingException = false;
            }
        }

        /// <summary>
        /// Reports an exception that no form caught (for Program.Main): shows it as error 9999
        /// of inResource with the module name as title, and writes it to the module's log.
        /// </summary>
        public static void WriteExceptionMessage(string inSystemCD, ResourceBase inResource, Exception inException)
        {
            string text = UserException.GetExceptionMessage(inException);
            MessageBox.Show(inResource.GetMessage(c_ExceptionMessageCD, text), inResource.ModuleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            new BRGLogWriter(inSystemCD, inResource.ModuleName).WriteLogErrorMessage(null, null, inResource, c_ExceptionMessageCD, text);
        }
    }
}
