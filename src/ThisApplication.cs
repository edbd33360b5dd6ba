/*
 * Provides application-wide static state: folder paths built from the system drive root, the
 * signed-in user name, and lookups through AppVariable.dbUtil. Name, Address, Leader and
 * AssistantLeader each read one keyed row of the appOwner table, while the SMS and email getters
 * use Retrieve with a single key. Each call queries again, and nothing is cached.
 */
using System;
using System.IO;

namespace ApplicationEngine
{
    public class ThisApplication
    {
        /// <summary>
        /// Static initialisers run in declaration order, so Drive is set before the paths built on
        /// it; with the system folder on C:, AppDirectory becomes C:\Pririren\.
        /// </summary>
        private static string Drive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
        public static string AppDirectory = Drive + "Pririren\\";
        public static string DataDirectory = AppDirectory + "DataBase\\";
        public static string RestoreDirectory = DataDirectory + "Restore\\";
        public static string BackupDirectory = DataDirectory + "Backup\\";
        /// <summary>
        /// Starts empty, and UserName returns it unchanged until other code assigns it.
        /// </summary>
        public static string AuthenticatedUser = "";

        public static string _tbName = "appOwner";
        public static string _PKcolumn = "Datakey";
        public static string _value = "Value";

        public static string Name()
        {
            return AppVariable.dbUtil.RetrieveValue(_tbName, _PKcolumn, _value, "ChurchName");
        }

        public static string Address()
        {            
            return AppVariable.dbUtil.RetrieveValue(_tbName, _PKcolumn, _value, "Address");
        }

        public static string Leader()
        {
            return AppVariable.dbUtil.RetrieveValue(_tbName, _PKcolumn, _value, "Pastor");
        }

        public static string AssistantLeader()
        {
            return AppVariable.dbUtil.RetrieveValue(_tbName, _PKcolumn, _value, "AssitantPastor");
        }

        public static string UserName()
        {
            return AuthenticatedUser;
        }

        public static string SMS_UserName()
        {
            return AppVariable.dbUtil.Retrieve("SMSUsername");
        }

        public static string SMS_Password()
        {
            return AppVariable.dbUtil.Retrieve("SMSPassword");
        }

        public static string EmailFromAddress()
        {
            return AppVariable.dbUtil.Retrieve("FromAddress");
        }

        public static string EmailPassword()
        {
            return AppVariable.dbUtil.Retrieve("EmailPassword");
        }
    }
}
