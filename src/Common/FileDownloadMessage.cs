/*
 * Message contracts for streamed file download. The request carries the metadata and the key only
 * as headers. The reply puts the metadata in a header and the file in the single Stream body
 * member.
 */
using System.IO;
using System.ServiceModel;
using System.Web;

namespace LMSWcfServices.Common
{
    [MessageContract]
    public class FileDownloadMessage
    {
        /// <summary>
        /// MustUnderstand makes the receiver fault if it does not process this header.
        /// </summary>
        [MessageHeader(MustUnderstand=true)]
        public PublishingMetaData FileMetaData;
        [MessageHeader(MustUnderstand = true)]
        public string AuthenticationKey;
    }

    [MessageContract]
    public class FileDownloadReturnMessage
    {
        [MessageHeader(MustUnderstand = true)]
        public PublishingMetaData DownloadedFileMetadata;
       
        [MessageBodyMember(Order=1)]
        public Stream FileByteStream;
        public FileDownloadReturnMessage(PublishingMetaData metaData, Stream stream)
        {
            this.DownloadedFileMetadata = metaData;
            this.FileByteStream = stream;
        }
    }
}
