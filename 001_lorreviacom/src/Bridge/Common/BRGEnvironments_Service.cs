namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The names of the services of the Bridge products (the service names NTService.GetNTService
    /// takes), and the start argument the services understand.
    /// </summary>
    public static class BRGEnvironments_Service
    {
        /// <summary>
        /// The upload service (DTSUploadSRV.exe).
        /// </summary>
        public const string DTSUploadSRV = "DTS Upload Service";

        /// <summary>
        /// The condition service of the relay system (UCSConditionSRV.exe). It is not part of this
        /// product, so it is found only where its program stands beside ours.
        /// </summary>
        public const string UCSConditionSRV = "UCS Condition Service";

        /// <summary>
        /// The start argument that asks a service for its short start wait (a start by hand rather
        /// than at boot).
        /// </summary>
        public const string Argument_QuickStart = "QuickStart";
    }
}
