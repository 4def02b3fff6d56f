using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Upload;

namespace DTSUploadSRV
{
}
