/*
 * Reads a Chinese ID card through the native termb.dll library and raises an event with the
 * result. When enabled, ReadIdAndRaise tries serial ports 1 to 16 until one initializes. It then
 * authenticates, reads the card's text and collects each field into an IdResult along with the
 * photo file, invokes OnRead and always closes communication afterwards. A failed authentication
 * or read raises no event. Field parsing and photo reading can throw out of ReadIdAndRaise, but
 * the port is closed first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ReaderApp.Applications
{
    /// <summary>
    /// 提供身份证读取服务
    /// </summary>
    public class IdCardService
    {
        /// <summary>
        /// 获取或设置功能开关
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 身份证读取触发事件
        /// </summary>
        public Action<IdResult> OnRead;

        /// <summary>
        /// 初始化通讯
        /// </summary>
        /// <param name="Port">1001-1016 表示串口1至串口16;1101-1116 表示SERVER1至SERVER16;0 表示 USB 口自动寻找;>10000 表示蓝牙串口</param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Auto)]
        private static extern int CVR_InitComm(int Port);

        /// <summary>
        /// 照身份证和卡认证
        /// </summary>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Auto)]
        private static extern int CVR_Authenticate();

        /// <summary>
        /// 读卡
        /// </summary>
        /// <param name="Active">0:读文字信息；1:读头像信息；2:读文字和头像信息</param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Auto)]
        private static extern int CVR_Read_Content(int Active);

        /// <summary>
        /// 关闭通讯
        /// </summary>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Auto)]
        private static extern int CVR_CloseComm();

        /// <summary>
        /// 获取文字信息中的姓名
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi)]
        private static extern int GetPeopleName(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的民族
        /// </summary>
        /// <param name="Nation"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi)]
        private static extern int GetPeopleNation(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的生日
        /// </summary>
        /// <param name="Birthday"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPeopleBirthday(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的地址
        /// </summary>
        /// <param name="Address"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPeopleAddress(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的身份证号
        /// </summary>
        /// <param name="IDCode"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPeopleIDCode(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的签发机关
        /// </summary>
        /// <param name="Department"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetDepartment(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的生效日期
        /// </summary>
        /// <param name="StartDate"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetStartDate(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的终止日期
        /// </summary>
        /// <param name="EndDate"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetEndDate(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取文字信息中的性别
        /// </summary>
        /// <param name="Sex"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPeopleSex(ref byte strTmp, ref int strLen);

        /// <summary>
        /// 获取SAM号
        /// </summary>
        /// <param name="SAM"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int CVR_GetSAMID(ref byte strTmp);

        /// <summary>
        /// 获取照片制作厂商
        /// </summary>
        /// <param name="ManuID"></param>
        /// <returns></returns>
        [DllImport("termb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetManuID(ref byte strTmp);

        /// <summary>
        /// 读取身份证信息
        /// </summary>
        public void ReadIdAndRaise()
        {
            // Checked before any port is opened, so a disabled service never touches the reader.
            if (this.Enable == false)
            {
                return;
            }

            if (this.Connect() == false)
            {
                return;
            }

            // Because Disconnect sits in finally, the port is closed even when reading or an
            // OnRead handler throws.
            try
            {
                var result = this.ReadOne();
                if (result != null)
                {
                    // The handler runs on the calling thread while the port is still open.
                    this.OnRead?.Invoke(result);
                }
            }
            finally
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// 连接读取器
        /// </summary>
        /// <returns></returns>
        private bool Connect()
        {
            // Ports 1001 to 1016 are tried in order, and the first one whose init returns 1 is
            // kept. The USB, server and Bluetooth port ranges are never tried.
            for (int port = 1001; port <= 1016; port++)
            {
                if (CVR_InitComm(port) == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 断开读取器
        /// </summary>
        /// <returns></returns>
        private bool Disconnect()
        {
            // Returns true only when the close call returns 1. ReadIdAndRaise ignores this value.
            return CVR_CloseComm() == 1;
        }

        /// <summary>
        /// 读取身份证
        /// </summary>
        /// <returns></returns>
        private IdResult ReadOne()
        {
            // For these native calls, 1 means success. Any other result returns null, so no event
            // is raised.
            if (CVR_Authenticate() != 1)
            {
                return null;
            }

            if (CVR_Read_Content(0) != 1)
            {
                return null;
            }

            // uLen is passed by reference and holds the length the previous call left in it. Only
            // the first call passes 100, the buffer size.
            int uLen = 100;
            // One buffer is reused for every field. Each decode reads only the first uLen bytes
            // and trims the trailing NUL characters.
            var pStr = new byte[uLen];
            var idResult = new IdResult();
            // On .NET Core, GB2312 is available only after the code-pages encoding provider is
            // registered; without it, GetEncoding throws.
            var encoding = Encoding.GetEncoding("GB2312");

            GetPeopleSex(ref pStr[0], ref uLen);
            // Female (女) maps to "1", and any other text, including an empty field, maps to "2".
            idResult.sex = encoding.GetString(pStr, 0, uLen).Trim('\0') == "女" ? "1" : "2";

            GetPeopleName(ref pStr[0], ref uLen);
            idResult.name = encoding.GetString(pStr, 0, uLen).Trim('\0');

            GetPeopleIDCode(ref pStr[0], ref uLen);
            idResult.idCode = encoding.GetString(pStr, 0, uLen).Trim('\0');

            GetPeopleBirthday(ref pStr[0], ref uLen);
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // parse. The parsed date is rewritten in yyyy-MM-dd form.
            idResult.birthDay = DateTime.Parse(encoding.GetString(pStr, 0, uLen).Trim('\0')).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

            GetPeopleNation(ref pStr[0], ref uLen);
            idResult.nation = encoding.GetString(pStr, 0, uLen).Trim('\0');

            GetEndDate(ref pStr[0], ref uLen);
            // The start and end dates are stored as the raw text, unlike the birthday.
            idResult.endDate = encoding.GetString(pStr, 0, uLen).Trim('\0');

            GetStartDate(ref pStr[0], ref uLen);
            idResult.startDate = encoding.GetString(pStr, 0, uLen).Trim('\0');

            GetPeopleAddress(ref pStr[0], ref uLen);
            idResult.address = encoding.GetString(pStr, 0, uLen).Trim('\0');

            GetDepartment(ref pStr[0], ref uLen);
            idResult.authority = encoding.GetString(pStr, 0, uLen).Trim('\0');

            // The photo is read from zp.bmp relative to the current working directory. A missing
            // file throws FileNotFoundException, which propagates after the port is closed.
            idResult.imageBase64 = Convert.ToBase64String(File.ReadAllBytes("zp.bmp"));
            return idResult;
        }
    }
}
