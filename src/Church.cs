namespace ApplicationEngine
{
    /// <summary>
    /// A Group read from the mainChurch table.
    /// </summary>
    public class Church : Group
    {
        private static string _tbName = "mainChurch";
        public Church(string id)
            : base(id, Church._tbName)
        {

        }
    }//End of class
}//end of namespace
