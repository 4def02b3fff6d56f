namespace DTSUploadSetting.Properties
{
    /// <summary>
    /// The images of Properties/Resources.resx (embedded as DTSUploadSetting.Properties.Resources),
    /// as the strongly typed resource class generator writes it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        /// The ResourceManager of this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DTSUploadSetting.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Status image: the service is pending.
        /// </summary>
        internal static System.Drawing.Bitmap Pending2
        {
            get
            {
                object obj = ResourceManager.GetObject("Pending2");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Status image: the service is in another state than Running, Stopped or Pending.
        /// </summary>
        internal static System.Drawing.Bitmap PendingB2
        {
            get
            {
                object obj = ResourceManager.GetObject("PendingB2");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Status image: the service is running.
        /// </summary>
        internal static System.Drawing.Bitmap Running2
        {
            get
            {
                object obj = ResourceManager.GetObject("Running2");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        /// Status image: the service is stopped.
        /// </summary>
        internal static System.Drawing.Bitmap stop2
        {
            get
            {
                object obj = ResourceManager.GetObject("stop2");
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
