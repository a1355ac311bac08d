/*
 * Writes log text through one NLog logger shared by the static class, and builds text for it.
 * CreateDLLLogLine describes a call into the DLL named by DLL_NAME with its parameters and 32-bit
 * result, and ByteArrayToString renders a byte array as a decimal integer.
 */
using NLog;
using System;
using System.Linq;
using System.Text;

namespace MineRel
{
    public class ALVEROLogManager
    {
        /// <summary>
        /// GetCurrentClassLogger names the logger after this class; it is created once, when the
        /// type is first used.
        /// </summary>
        private static Logger _Logger { get; set; } = LogManager.GetCurrentClassLogger();
        private static string DLL_NAME { get; } = "ALVERO010_0404.dll";
        public static void WriteLogTrace(string logLine)
        {
            _Logger.Trace(logLine);
        }
        public static void WriteLogDebug(string logLine)
        {
            _Logger.Debug(logLine);
        }
        public static void WriteLogInfo(string logLine)
        {
            _Logger.Info(logLine);
        }
        public static void WriteLogError(string logLine)
        {
            _Logger.Error(logLine);
        }
        public static string CreateDLLLogLine(string functionName, string[] parameters, uint ret)
        {
            StringBuilder sb = new StringBuilder();

            // Example: functionName "Open", parameters {"1", "2"} and ret 5 give "[Call
            // ALVERO010_0404.dll Open][params: 1, 2][return : 0x00000005]"; a null or empty array
            // drops the params part.
            sb.Append("[Call " + DLL_NAME + " " + functionName + "]");
            if (parameters != null)
            {
                if (0 < parameters.Length)
                {
                    sb.Append("[params: " + String.Join(", ", parameters) + "]");
                }
            }
            sb.Append("[return : 0x" + ret.ToString("x8") + "]");

            return sb.ToString();
        }

        /// <summary>
        /// Pads the bytes with trailing zeros to 2, 4 or 8 and converts them in host byte order: up
        /// to 2 bytes as unsigned, 3 to 8 as signed. On little-endian hosts FF FF FF gives 16777215
        /// but FF FF FF FF gives -1, and an empty array gives "0". Past 8 bytes only the first 8
        /// count.
        /// </summary>
        public static string ByteArrayToString(byte[] byteArray)
        {
            if (byteArray.Length <= 2)
            {
                byte[] newArray = new byte[2];
                for (int i = 0; i < byteArray.Length; i++)
                    newArray[i] = byteArray[i];

                return BitConverter.ToUInt16(newArray, 0).ToString();
            }
            else if (byteArray.Length <= 4)
            {
                byte[] newArray = new byte[4];
                for (int i = 0; i < byteArray.Length; i++)
                    newArray[i] = byteArray[i];

                return BitConverter.ToInt32(newArray, 0).ToString();
            }
            else if (byteArray.Length <= 8)
            {
                byte[] newArray = new byte[8];
                for (int i = 0; i < byteArray.Length; i++)
                    newArray[i] = byteArray[i];

                return BitConverter.ToInt64(newArray, 0).ToString();
            }
            else
            {
                return BitConverter.ToInt64(byteArray, 0).ToString();
            }
        }
    }
}
