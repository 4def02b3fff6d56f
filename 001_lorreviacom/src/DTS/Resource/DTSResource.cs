using lorrevia.com.Bridge.Common;
using System.Resources;

namespace lorrevia.com.DTS.Resource
{
    /// <summary>
    /// The messages of a DTS module, embedded as lorrevia.com.DTS.Resource.&lt;module&gt;.
    /// </summary>
    public class DTSResource : ResourceBase
    {
        public DTSResource(string inModuleName)
            : base(inModuleName, new ResourceManager("lorrevia.com.DTS.Resource." + inModuleName, typeof(DTSResource).Assembly))
        { }
    }
}
