/// <summary>
/// Holds head counts for men, women and children and derives their total on demand.
/// </summary>
public class Attendance
{
	

    private int men;
    private int women;
    private int children;
    public virtual int Men
    {
        get { return this.men; }
        set { this.men = value; }
    }
    public virtual int Women
    {
        get { return this.women; }
        set { this.women = value; }
    }
    public virtual int Children
    {
        get { return this.children; }
        set { this.children = value; }
    }

    /// <summary>
    /// Computed from the three counts on every read, so it is never stored or out of date.
    /// </summary>
    public virtual int Total
    {
        get { return Men + Women + Children; }
    }




    public Attendance()
	{
	}
}
