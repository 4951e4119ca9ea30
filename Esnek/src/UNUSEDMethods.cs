/*
 * Builds matching comma-separated column-name and value strings for an insert, either from a
 * Zone's OwnerID and SortNo or from every column of a data row. Both overloads clear the ref
 * strings and then join two parallel lists.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.Configuration;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


using HtmlAgilityPack;

using Esnek.BLL;

public class UNUSEDMethods
{
    public void PrepareInsert(Zone Zone, ref string Columns, ref string Values)
    {
        Columns = "";
        Values = "";

        List<string> columnNames = new List<string>();

        List<string> columnValues = new List<string>();

        columnNames.Add("OwnerID");

        columnValues.Add(Zone.OwnerID.ToString());

        columnNames.Add("SortNo");

        columnValues.Add(Zone.SortNo.ToString());

        Columns = string.Join(",", columnNames.ToArray());

        Values = string.Join(",", columnValues.ToArray());
    }

    public void PrepareInsert(System.Data.DataRow dr, ref string Columns, ref string Values)
    {
        Columns = "";
        Values = "";

        List<string> columnNames = new List<string>();

        List<string> columnValues = new List<string>();

        foreach (DataColumn column in dr.Table.Columns)
        {
            columnNames.Add(column.Caption);
            // Caption serves as the listed name and as the key for dr[], which the indexer
            // resolves as a column name. DBNull becomes the literal NULL: columns A, B holding 5
            // and DBNull give "A,B" and "5,NULL".
            columnValues.Add(dr[column.Caption] is System.DBNull ? "NULL" : dr[column.Caption].ToString());
        }

        Columns = string.Join(",", columnNames.ToArray());

        Values = string.Join(",", columnValues.ToArray());
    }

    public void ViewVersion(string VersionID)
    {
    }

    public void DeleteVersion(string VersionID)
    {
    }

    public void SaveVersion(string PageID)
    {
    }

    public void CancelVersionPreview(string PageID)
    {
    }
}
