/*
 * Gives a named DataTable type whose constructor adds nothing to the base table.
 */
using System.Data;
using System.Windows.Forms;

namespace AllaNex.DRABETRO.Statistics
{    
    public class StatisticsDataTable : DataTable
    {
        public StatisticsDataTable()
        {
            
        }
    }    
}
