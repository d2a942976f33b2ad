using System.Windows.Controls;

namespace Labs.Filtering
{
    /// <summary>
    /// The data grid that the report screens place for their result tables.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
