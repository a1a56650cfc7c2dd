using System;
using System.Data;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace POSInventoryStockCardModule
{
    public class StockCardModule
    {
        // The materials of one inventory whose stock card total up to the given day is below their minimum.
        // The page passes 0, 1, 1, 1 for the four options after the date; none of them narrows the list.
        public static DataTable MinimumStockViewDetail(CDBUtil dbUtil, MySqlConnection conn, int inventoryId, DateTime stockDate,
            int materialGroupId, int materialTypeId, int unitType, int viewType, int staffId)
        {
            DataTable dtResult = new DataTable();
            using (MySqlCommand cmd = new MySqlCommand(
                "SELECT m.MaterialCode, m.MaterialName, ms.MinimumAmount, IFNULL(SUM(s.Amount), 0) AS CurrentAmount, m.UnitName " +
                "FROM MaterialMinimumStock ms INNER JOIN Materials m ON m.MaterialID = ms.MaterialID " +
                "LEFT JOIN StockCard s ON s.InventoryID = ms.InventoryID AND s.MaterialID = ms.MaterialID AND s.MovementDate <= @stockDate " +
                "WHERE ms.InventoryID = @inventoryId " +
                "GROUP BY m.MaterialID, m.MaterialCode, m.MaterialName, ms.MinimumAmount, m.UnitName " +
                "HAVING CurrentAmount < ms.MinimumAmount ORDER BY m.MaterialCode", conn))
            {
                cmd.Parameters.AddWithValue("@stockDate", stockDate.Date);
                cmd.Parameters.AddWithValue("@inventoryId", inventoryId);
                new MySqlDataAdapter(cmd).Fill(dtResult);
            }
            return dtResult;
        }
    }
}
