/*
 * Holds the fields of one ID card read. IdReader_OnRead receives it and sends it unchanged to
 * subscribed clients through InvokeApi, so these property names are what clients see.
 */
namespace ReaderApp.Applications
{
    /// <summary>
    /// 表示身份证信息
    /// </summary>
    public class IdResult
    {
        public string name { get; set; }
        public string idCode { get; set; }
        public string sex { get; set; }
        public string imageBase64 { get; set; }
        public string birthDay { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string nation { get; set; }
        public string authority { get; set; }
        public string address { get; set; }
    }
}
