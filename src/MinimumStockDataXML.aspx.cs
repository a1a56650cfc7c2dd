/*
 * Answers an "action=load" request with the minimum-stock detail rows for one inventory as of
 * today, written as XML grid rows. Page_Load opens the MySQL connection, loads the number formats
 * for the langId parameter and fills dtResult. GenDataTableForPrepareExportExcel then copies those
 * rows into session tables, and GenDataXML writes the response. The export step must run first
 * because GenDataXML ends the response. When the action parameter is absent or has any other
 * value, this code writes nothing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Xml;
using POSMySQL.POSControl;
using System.Globalization;
using MySql.Data.MySqlClient;
using POSInventoryStockCardModule;

public partial class Inventory_DataXML_MinimumStockDataXML : System.Web.UI.Page
{
    protected CDBUtil dbUtil = new CDBUtil(); 
    protected MySqlConnection conn = new MySqlConnection();    

    private DataTable dtResult = new DataTable();
    private DataTable dtMinimumStock;

    private string action = "";
    private int inv;
    private int langId = 1;

    private int staffId;

    private IFormatProvider dateProvider = CultureInfo.InvariantCulture;

    private POSMySQL.POSControl.FormatClass formatClass = new POSMySQL.POSControl.FormatClass();
    private POSMySQL.POSControl.UtilityFunction posUtil = new POSMySQL.POSControl.UtilityFunction();
    
    private CultureInfo culture;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            conn = this.dbUtil.EstablishConnection();
            // Convert.ToInt32 turns a missing langId into 0, not the field's default of 1.
            langId = Convert.ToInt32(this.Request.Params.Get("langId"));
            posUtil.FormatParam(ref  formatClass, langId, this.conn);

            // Quantities are always formatted with en-US rules, so the decimal separator is "."
            // whatever langId is.
            culture = new CultureInfo("en-US");
        }
        catch
        { throw new Exception(); }

        action = Request.Params["action"];
        if (action != null)
        {           
            // A missing staffId becomes 0; a non-numeric one throws a FormatException here,
            // because this call is not inside a try.
            staffId = Convert.ToInt32(this.Request.Params.Get("staffId"));

            
            try
            {
                // A missing inv becomes 0, while a non-numeric inv makes this block throw a new
                // plain Exception.
                inv = Convert.ToInt32(Request.Params["inv"]);
            }
            catch
            { throw new Exception(); }

            switch (action)
            {

                case "load":

                    this.dtResult = StockCardModule.MinimumStockViewDetail(this.dbUtil, this.conn,this.inv, DateTime.Today,
                        0,1,1, 1, this.staffId);
                    

                    this.GenDataTableForPrepareExportExcel();
                    this.GenDataXML();
                    break;
            }

        }

    }

    protected void GenDataTableForPrepareExportExcel()
    {
        // When a table is already stored under "dtExport", the new rows are appended after its
        // existing rows instead of replacing them.
        DataTable dtExport = (DataTable)Session["dtExport"];

        dtMinimumStock = new DataTable("dtMinimumStock");
        dtMinimumStock.Columns.Add("No", typeof(int));        
        dtMinimumStock.Columns.Add("MaterialCode");
        dtMinimumStock.Columns.Add("MaterialName");
        dtMinimumStock.Columns.Add("MaterialMinimumAmount", typeof(decimal));
        dtMinimumStock.Columns.Add("MaterialCurrentAmount", typeof(decimal));
        dtMinimumStock.Columns.Add("MaterialUnitName");
        if (dtExport == null)
        {
            // Clone copies only the six-column schema, so the session table starts empty.
            dtExport = dtMinimumStock.Clone();
        }

        // With no result rows, neither session key is written, so any earlier values stay in
        // place.
        if (dtResult.Rows.Count > 0)
        {
            DataRow dr,dr2;
            for (int i = 0; i <= dtResult.Rows.Count - 1; i++)
            {
                dr = dtExport.NewRow();
                dr[0] = (i + 1);
                dr[1] = dtResult.Rows[i]["MaterialCode"];
                dr[2] = dtResult.Rows[i]["MaterialName"];
                dr[3] = dtResult.Rows[i]["MinimumAmount"];
                dr[4] = dtResult.Rows[i]["CurrentAmount"];
                dr[5] = dtResult.Rows[i]["UnitName"];

                dtExport.Rows.Add(dr);

                // gen dtMinStock
                dr2 = dtMinimumStock.NewRow();
                // The formatted string, e.g. "3" for the third row, goes into the int column and
                // is converted back to 3.
                dr2[0] = string.Format("{0:0}", (i + 1));
                dr2[1] = (dtResult.Rows[i]["MaterialCode"]);
                dr2[2] = (dtResult.Rows[i]["MaterialName"]);
                dr2[3] = (dtResult.Rows[i]["MinimumAmount"]);
                dr2[4] = (dtResult.Rows[i]["CurrentAmount"]);
                dr2[5] = (dtResult.Rows[i]["UnitName"]);
                dtMinimumStock.Rows.Add(dr2); 
            }
            // The table read from "dtExport" is stored under the different key "dtExportExcel".
            Session["dtExportExcel"] = dtExport;

            DataSet dtsExcelReport = new DataSet();
            // The DataSet is new on each call, so adding this freshly built table to it does not
            // clash with an earlier DataSet.
            dtsExcelReport.Tables.Add(dtMinimumStock);
            Session["dsMinimumStock"] = dtsExcelReport;
        }

    }

    protected void GenDataXML()
    {
        this.Response.Clear();
        this.Response.ContentType = "text/xml";

        // The XML is written straight to the response stream as UTF-8, replacing the cleared page
        // output.
        XmlTextWriter xr = new XmlTextWriter(this.Response.OutputStream, System.Text.Encoding.UTF8);
       

        xr.WriteStartDocument();
        xr.WriteStartElement("rows");
        xr.WriteElementString("page", "1");
        // total and records are written as empty elements, and page is fixed at "1".
        xr.WriteElementString("total", "");
        xr.WriteElementString("records", "");     

        if (dtResult.Rows.Count >= 0)
        {

            decimal currentAmt = 0M;
            decimal minimumAmt = 0M;
            // With zero rows the loop writes nothing, leaving a rows element with only the page,
            // total and records children.
            for (int i = 0; i <= dtResult.Rows.Count - 1; i++)
            {
                // Convert.ToDecimal throws on a DBNull amount, so each row needs both amounts set.
                minimumAmt = Convert.ToDecimal(dtResult.Rows[i]["MinimumAmount"]);
                currentAmt = Convert.ToDecimal(dtResult.Rows[i]["CurrentAmount"]);

                xr.WriteStartElement("row");
                // The row id and the first cell hold the same 1-based number; for example, the
                // third row gets id "3".
                xr.WriteAttributeString("id", (i + 1).ToString());
                xr.WriteElementString("cell", (i + 1).ToString());

                xr.WriteStartElement("cell");
                // CDATA keeps characters such as & or < in codes and names from being escaped.
                xr.WriteCData(dtResult.Rows[i]["MaterialCode"].ToString());
                xr.WriteEndElement();

                xr.WriteStartElement("cell");
                xr.WriteCData(dtResult.Rows[i]["MaterialName"].ToString());
                xr.WriteEndElement();

                // The quantity format comes from FormatParam in Page_Load, so it depends on
                // langId.
                xr.WriteElementString("cell", minimumAmt.ToString(formatClass.MaterialQtyFormat, culture));
                xr.WriteElementString("cell", currentAmt.ToString(formatClass.MaterialQtyFormat, culture));
                xr.WriteElementString("cell", dtResult.Rows[i]["UnitName"].ToString());

                xr.WriteEndElement();
            }
        }
        xr.WriteEndElement();
        xr.WriteEndDocument();
        xr.Flush();

        // Response.End stops page processing, so no page markup follows the XML.
        Response.End();
    }

}
