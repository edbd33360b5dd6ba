/*
 * Holds a remittance as a plain data record: the offerings it covers, the destination Church, a
 * percentage, a period, a description and a remark. Each property is a virtual get/set pair over
 * its own backing field, with no validation.
 */
namespace ApplicationEngine
{
    public class Remittance
    {
        private string _ID, _Description, _period, _Remark;
        private Offering[] _affectedOffering;
        private Church _toWhere;
        private double _percentage;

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
        /// Kept as a string rather than the Period enum, so any text is accepted.
        /// </summary>
        public virtual string Period
        {
            get { return _period; }
            set { _period = value; }
        }

        public virtual Offering[] affectedOffering
        {
            get { return _affectedOffering; }
            set { _affectedOffering = value; }
        }

        public virtual Church toWhere
        {
            get { return _toWhere; }
            set { _toWhere = value; }
        }

        /// <summary>
        /// Backed by _percentage; any double is accepted, including negatives or values over 100.
        /// </summary>
        public virtual double offeringPercentage
        {
            get { return _percentage; }
            set { _percentage = value; }
        }

        public virtual string Remark
        {
            get { return _Remark; }
            set { _Remark = value; }
        }
    }
}
