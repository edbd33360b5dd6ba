/*
 * Represents a named group such as a church, department or association. Its fields are loaded from
 * whichever table the subclass names, or built from application settings for the whole-church
 * default.
 */
namespace ApplicationEngine
{
    public class Group : DBObject
    {
        private string id;
        private string name;
        private int count;
        private Member[] members;
        private Worker leader;
        private System.DateTime dateCreated;
        private Worker assistantLeader;
        private string remark;

        /// <summary>
        /// Loads the row by id from tbName through DBObject. ID is set from the trimmed parameter
        /// even when no row is found, leaving the other properties unset.
        /// </summary>
        public Group(string id, string tbName)
            :base(id, tbName)
        {
            this.ID = id.Trim();
            if (_Row != null)
            {
                Name = _Row["Name"].ToString().Trim();
                // The Leader and AssistantLeader columns hold ids, which are wrapped in Worker
                // objects. An empty column still produces a Worker built from an empty string.
                Leader = new Worker(_Row["Leader"].ToString().Trim());
                AssistantLeader = new Worker(_Row["AssistantLeader"].ToString().Trim());
                Remark = _Row["Remark"].ToString().Trim();
                // A NULL DateCreated cannot be cast to DateTime. The resulting exception is
                // logged, and DateCreated keeps DateTime.MinValue instead of failing the load.
                try
                {
                    DateCreated = (System.DateTime)_Row["DateCreated"];
                }
                catch (System.Exception ex)
                {
                    FileUtility.WriteToLogFile(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the whole-church group from ThisApplication values, with a Pastor as leader. It
        /// uses DBObject's parameterless constructor, so no table is read and _Row stays null.
        /// </summary>
        public Group()
        {
            ID = "CH";
            Name = ThisApplication.Name();
            Leader = new Pastor(ThisApplication.Leader());
            AssistantLeader = new Worker(ThisApplication.AssistantLeader());
            Remark = "Entire Church membership";
        }
         
        public virtual string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        public virtual string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        /// <summary>
        /// Neither constructor sets Count or Members; they stay 0 and null until a caller assigns
        /// them.
        /// </summary>
        public virtual int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }
        public virtual Member[] Members
        {
            get { return this.members; }
            set { this.members = value; }
        }
        public virtual Worker Leader
        {
            get { return this.leader; }
            set { this.leader = value; }
        }
        public virtual System.DateTime DateCreated
        {
            get { return this.dateCreated; }
            set { this.dateCreated = value; }
        }
        public virtual Worker AssistantLeader
        {
            get { return this.assistantLeader; }
            set { this.assistantLeader = value; }
        }
        public virtual string Remark
        {
            get { return this.remark; }
            set { this.remark = value; }
        }



    }//End of class
}//End of namesspace
