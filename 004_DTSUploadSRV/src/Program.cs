/*
 * Starts the service process by creating a DTS resource object and the "DTS" system code, passing
 * both to a single Service1 instance and running it through ServiceBase.Run; if startup throws,
 * the exception is logged through NTServiceBase.WriteExceptionMessage.
 */
using System;
using System.ServiceProcess;

using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Resource;

namespace DTSUploadSRV
{
    static class Program
    {
        public const string c_MyName = "DTSUploadSRV";

        private static string s_SystemCD;
        private static ResourceBase s_Resource;

        /// <summary>
        /// サービスのメイン エントリ ポイントです。
        /// </summary>
        static void Main()
        {

            // These are assigned before the try block so that the catch block can still log with
            // them if constructing or running the service fails.
            s_SystemCD = "DTS";
            s_Resource = new DTSResource(c_MyName);

            try
            {
                ServiceBase[] servicesToRun;
                servicesToRun = new ServiceBase[] 
			    { 
				    new DTSUploadSRV.Service1(s_SystemCD, s_Resource) 
			    };
                ServiceBase.Run(servicesToRun);
            }
            catch (Exception ex)
            {
                NTServiceBase.WriteExceptionMessage(s_SystemCD, s_Resource, ex);
            }
        }
    }
}
