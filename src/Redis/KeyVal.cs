/*
 * A simple pair of a string key and a string value.
 */
namespace LMSWcfServices.Redis
{
    public class KeyVal
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
