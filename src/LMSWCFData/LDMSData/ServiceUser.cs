namespace LMSWCFData.LDMSData
{
    /// <summary>A user who may log in to the SOAP service.</summary>
    public class ServiceUser
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
