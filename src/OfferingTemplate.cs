/*
 * Holds an offering template as a plain data record: an identifier, description, remark and the
 * Meeting it applies to, each exposed through a virtual get/set property.
 */
namespace ApplicationEngine
{
    public class OfferingTemplate
    {
        private string _ID, _Description, _Remark;
        private Meeting _applyTo;

        public virtual string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public virtual string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Stores the reference as given, with no checks; null is accepted.
        /// </summary>
        public virtual Meeting ApplyTo
        {
            get { return _applyTo; }
            set { _applyTo = value; }  
        }

        public virtual string Remark
        {
            get { return _Remark; }
            set { _Remark = value; }
        }
    }
}
