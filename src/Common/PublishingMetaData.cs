/*
 * A plain set of string properties describing a file and its student, carried in the headers of
 * the file transfer messages.
 */
using System.Web;

namespace LMSWcfServices.Common
{
    public class PublishingMetaData
    {
        public string CenterId {get; set;}
        public string FileName {get;set;}
        public string Ext { get; set; }
        public string Rollno { get; set; }
        public string StudentName { get; set; }
        public string GuardianName { get; set;}
    }
}
