/*
 * Meeting is a plain record of one service: date and times, the offering, two preachers, the Bible
 * text, attendance and venue.
 */
using System;

namespace ApplicationEngine
{
    public class Meeting
    {
        public virtual DateTime MeetingDate { get; set; }
        public virtual DateTime StartTime { get; set; }
        public virtual DateTime EndTime { get; set; }
        public virtual Offering offering { get; set; }
        public virtual Worker Preacher { get; set; }
        public virtual Worker OtherPreacher { get; set; }
        public virtual string BibleText { get; set; }
        public virtual Attendance attendance { get; set; }
        public virtual Address Venue { get; set; }
    }
}
