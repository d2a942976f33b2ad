namespace CommonFunction
{
    /// <summary>
    /// The pieces and metres totalled for one article, part and factory.
    /// </summary>
    public class WGSummary
    {
        public string FACTORY;
        public string ARTICLE;
        public string WBBDPART;
        public int PCNUM;
        public double WBEWMTR;

        public WGSummary(string FACTORY, string ARTICLE, string WBBDPART, int PCNUM, double WBEWMTR)
        {
            this.FACTORY = FACTORY;
            this.ARTICLE = ARTICLE;
            this.WBBDPART = WBBDPART;
            this.PCNUM = PCNUM;
            this.WBEWMTR = WBEWMTR;
        }
    }
}
