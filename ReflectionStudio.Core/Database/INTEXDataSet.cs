using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The data set that a report screen holds its result tables in, with the table ABPOS.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            Tables.Add("ABPOS");
        }

        public DataTable ABPOS
        {
            get { return Tables["ABPOS"]; }
        }
    }
}
