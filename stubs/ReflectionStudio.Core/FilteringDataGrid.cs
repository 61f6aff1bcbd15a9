// Stand-in for the INTEX report shell's FilteringDataGrid: AB55AV95 uses it as a plain DataGrid.
using System.Windows.Controls;

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}
