/*
 * Provides derived classes with logging helpers that label every entry with a sub-module string
 * made of the derived class's MethodName, a caller-supplied thread name and the current managed
 * thread id. The constructor takes the writer from BRGLogWriter.FirstBRGLogWriter, sets its
 * OmitSubModuleInEventLog flag, and loads the "DTSCommon" resource that all message codes are
 * resolved against. Exception variants do not take a code: they always log code 9998 (warning) or
 * 9999 (error) with two values, the caller's message and the exception text.
 */
using System.Threading;

using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Resource;

namespace lorrevia.com.DTS.Common
{
    public abstract class DTSWriteMessageBase : DisposeBase
    {
        public BRGLogWriter BRGLogWriter { get; protected set; }
        public DTSResource DTSResource_DTSCommon { get; protected set; }

        /// <summary>
        /// First segment of every sub-module label built by doGetMessageSubModule, so each derived
        /// class must return a fixed name here.
        /// </summary>
        public abstract string MethodName { get; }

        public DTSWriteMessageBase()
        {
            this.BRGLogWriter = BRGLogWriter.FirstBRGLogWriter;
            // The flag is set on whatever writer FirstBRGLogWriter returned, not on a copy owned
            // by this object.
            this.BRGLogWriter.OmitSubModuleInEventLog = true;
            this.DTSResource_DTSCommon = new DTSResource("DTSCommon");
        }

        public void WriteInformationMessage(string inThreadName, int inMessageCD, params string[] inMessageValues)
        {
            string tMessageSubModule = this.doGetMessageSubModule(inThreadName);
            this.BRGLogWriter.WriteLogInformationMessage(tMessageSubModule, null, this.DTSResource_DTSCommon, inMessageCD, inMessageValues);
        }

        public void WriteWarningMessage(string inThreadName, int inMessageCD, params string[] inMessageValues)
        {
            string tMessageSubModule = this.doGetMessageSubModule(inThreadName);
            this.BRGLogWriter.WriteLogWarningMessage(tMessageSubModule, null, this.DTSResource_DTSCommon, inMessageCD, inMessageValues);
        }

        /// <summary>
        /// Code 9998 is fixed; the resource text for it receives inMessage as the first value and
        /// the exception text from UserException.GetExceptionMessage as the second.
        /// </summary>
        public void WriteWarningExceptionMessage(string inThreadName, string inMessage, System.Exception inException)
        {
            string[] tMessageValues = new string[] {
                inMessage,
                 UserException.GetExceptionMessage(inException),
            };
            string tMessageSubModule = this.doGetMessageSubModule(inThreadName);
            this.BRGLogWriter.WriteLogWarningMessage(tMessageSubModule, null, this.DTSResource_DTSCommon, 9998, tMessageValues);
        }

        public void WriteErrorMessage(string inThreadName, int inMessageCD, params string[] inMessageValues)
        {
            string tMessageSubModule = this.doGetMessageSubModule(inThreadName);
            this.BRGLogWriter.WriteLogErrorMessage(tMessageSubModule, null, this.DTSResource_DTSCommon, inMessageCD, inMessageValues);
        }
        /// <summary>
        /// Same shape as WriteWarningExceptionMessage but logged as an error with the fixed code
        /// 9999.
        /// </summary>
        public void WriteErrorExceptionMessage(string inThreadName, string inMessage, System.Exception inException)
        {
            string[] tMessageValues = new string[] {
                inMessage,
                 UserException.GetExceptionMessage(inException),
            };
            string tMessageSubModule = this.doGetMessageSubModule(inThreadName);
            this.BRGLogWriter.WriteLogErrorMessage(tMessageSubModule, null, this.DTSResource_DTSCommon, 9999, tMessageValues);
        }
        /// <summary>
        /// Example: MethodName "UCSAPIControl", inThreadName "CallAPI", managed thread id 7 gives
        /// "UCSAPIControl/CallAPI(7)". The id comes from the calling thread, so the same object
        /// logs different labels from different threads.
        /// </summary>
        private string doGetMessageSubModule(string inThreadName)
        {
            int tThreadId = Thread.CurrentThread.ManagedThreadId;
            return string.Format("{0}/{1}({2})", this.MethodName, inThreadName, tThreadId.ToString());
        }
    }
}
