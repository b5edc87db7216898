using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvaRen.Server
{
    public class Servers
    {
        public enum ServerEnum
        {
            SFTP_RENVETEC_COM = 0,
            SFTP_RENVETEC_CA,
            CCI_STAGE,
            CCI_PROD,
            TEST,
            SFTP_PELMENIX_US,
            SFTP_RENVETEC_US
        }

        #region Server List

        /// <summary>
        /// Only one entry is present, so any other ServerEnum value or address resolves to a
        /// default pair with a null address.
        /// </summary>
        public static Dictionary<ServerEnum, string> ServerAddress = new Dictionary<ServerEnum, string>()
        {
            { ServerEnum.SFTP_RENVETEC_COM, "sftp.renvetec.com" },
        };

        #endregion


        #region Server Address


        /// <summary>
        /// Numeric input is read as an enum index and other input must contain "RENVETEC."; a null
        /// string throws NullReferenceException.
        /// </summary>
        public static KeyValuePair<ServerEnum, string> GetServerAddress(string str)
        {
            var rtn = new KeyValuePair<ServerEnum, string>();

            if (int.TryParse(str, out var i_svr))
            {
                rtn = GetBy((ServerEnum)i_svr);
            }
            else if (str.ToUpper().Contains("RENVETEC."))
            {
                // Lookup ignores case, as the check above does, so "SFTP.RENVETEC.COM" finds its pair.
                rtn = GetBy(str);
            }
            else
            {
                // An unparseable string without "RENVETEC." is rejected.
                throw new ArgumentException("URL not valid for Renvetec");
            }

            return rtn;
        }

        #endregion

        #region Lookup by Key or value


        public static KeyValuePair<ServerEnum, string> GetBy(ServerEnum key)
        {
            return Servers.ServerAddress.FirstOrDefault(x => x.Key == key);
        }

        public static KeyValuePair<ServerEnum, string> GetBy(string val)
        {
            return Servers.ServerAddress.FirstOrDefault(x => string.Equals(x.Value, val, StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
