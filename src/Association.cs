namespace ApplicationEngine
{
    /// <summary>
    /// A Group read from the association table.
    /// </summary>
    public class Association:Group
    {
        private static string _tbName = "association";
        public Association(string id): base (id , _tbName)
        {
            
        }
    }//End of class
}//End of namesspace
