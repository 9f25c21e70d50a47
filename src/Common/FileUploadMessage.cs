/*
 * Upload request contract. The metadata and the key travel as mandatory headers, leaving the
 * Stream as the only body member so it can be streamed.
 */
using System.IO;
using System.Web;
using System.ServiceModel;

namespace LMSWcfServices.Common
{
    [MessageContract]
    public class FileUploadMessage
    {
        [MessageHeader(MustUnderstand = true)]
        public PublishingMetaData Metadata;
        [MessageHeader(MustUnderstand = true)]
        public string AuthenticationKey;
        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;
    }
}
