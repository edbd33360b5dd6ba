namespace ApplicationEngine
{
    /// <summary>
    /// Holds the single shared DBUtility4Access, created when this class is first used.
    /// </summary>
    public class AppVariable
    {
        public AppVariable(){}
        public static string DBName = "ChurchDB.mdb";
        public static DBUtility4Access dbUtil = new DBUtility4Access();
        
    } // end of class
} //end of namespace
