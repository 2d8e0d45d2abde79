/*
 * Opens this context on either a caller-supplied connection string or one built from
 * configuration, and sets a 600-second command timeout. The built string is Base64-decoded as
 * ASCII from the issESHOP5 connection string entry. When it lacks a Connect Timeout key, the
 * ConnectTimeOut app setting is appended to it.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Text;

namespace JALVINO.BACKUP.Application
{
    /// <summary>
    /// JALVINO.BACKUP Database Context
    /// </summary>
    class EvmetorRepository : EvmetorDbContext
    {
        public EvmetorRepository(string connectString = null)
        {
            this.Database.Connection.ConnectionString = connectString ?? ConnectString;
            this.Database.CommandTimeout = 600;
        }

        private static string _defaultConnectString = "";
        private static string _defaultConnectTimeout = System.Configuration.ConfigurationManager.AppSettings["ConnectTimeOut"].ToString();
        private static string ConnectString
        {
            get
            {
                // The entry is decoded again on every read, and each read overwrites the shared
                // static field.
                _defaultConnectString = Encoding.ASCII.GetString(Convert.FromBase64String(
                    System.Configuration.ConfigurationManager.ConnectionStrings["issESHOP5"].ConnectionString));
                if (!_defaultConnectString.Contains("Connect Timeout"))
                {
                    // A separator is added only when missing: a decoded value ending in ";" gets
                    // the setting appended directly, and any other value gets ";" first.
                    if (_defaultConnectString.Substring(_defaultConnectString.Length - 1) == ";")
                    {
                        _defaultConnectString += _defaultConnectTimeout;
                    }
                    else
                    {
                        _defaultConnectString = _defaultConnectString + ";" + _defaultConnectTimeout;
                    }
                }
                return _defaultConnectString;
            }
        }
    }
}
