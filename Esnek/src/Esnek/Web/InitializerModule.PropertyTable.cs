/*
 * Takes comma-separated form text and maps it onto DataTable rows and reflected property lists.
 * LoadTableData picks or creates a row and writes each bare or "name=value" item into its columns.
 * CheckFormValue rewrites the raw text according to how many comma-separated items it has.
 * GetObjectProperties builds a type name from rows of a properties table and returns that type's
 * public properties.
 */
using System.Data;
using Esnek.BLL;
using Esnek.DAL;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using Uri = System.Uri;
using HtmlAgilityPack;
namespace Esnek.Web
{
    public partial class InitializerModule : IHttpModule
    {
        #region LoadTableData
        /// <summary>
        /// Picks the target row first and then walks the items in order, so later items overwrite
        /// columns that earlier items set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void LoadTableData(DataTable dt, string formValue, string PropertyID, bool IsNew, bool IsBaseProperty, ObjectTypes ObjectType)
        {
            DataRow dr;
            if (IsNew)
            {
                dr = dt.NewRow();
                // An empty PropertyID leaves the key column of the new row unset.
                if (PropertyID != "")
                    dr[HiddenStrings.Get(178234)] = PropertyID;
                dt.Rows.Add(dr);
            }
            else
            {
                DataRow[] rows = dt.Select(HiddenStrings.Get(178242) + PropertyID);
                // When nothing matches, a blank row is added without the PropertyID, and every
                // later write goes to that row.
                if (rows.Length <= 0)
                {
                    dr = dt.NewRow();
                    dt.Rows.Add(dr);
                }
                else
                    dr = dt.Select(HiddenStrings.Get(178256) + PropertyID)[0];
            }

            // Items are not trimmed here; the bare-token checks below compare the untrimmed item
            // text.
            string[] listedPropertyIDs = formValue.Split(',');

            foreach (string propertyItem in listedPropertyIDs)
            {
                String[] parts = propertyItem.Split(new char[] { '=' });

                // An item with no '=' is a bare token rather than a column assignment.
                if (parts.Length == 1)
                {
                    parts[0] = parts[0].Trim();
                    // This token ends the whole walk after ju runs on the row, so no item after it
                    // is written.
                    if (parts[0] == HiddenStrings.Get(178270))
                    {
                        ju(dr);
                        return;
                    }

                    if (IsBaseProperty)
                        continue;

                    // Array.IndexOf returns the first equal entry, so only a bare token whose text
                    // matches the first item reaches the code below; a bare token anywhere else is
                    // ignored.
                    if (Array.IndexOf<string>(listedPropertyIDs, propertyItem) > 0)
                        continue;

                    if (parts[0] == "")
                    {
                        dr[HiddenStrings.Get(178544)] = string.Empty;
                        continue;
                    }

                    parts[0] = parts[0].Replace(HiddenStrings.Get(178288), HiddenStrings.Get(178302));
                    parts[0] = parts[0].Replace(HiddenStrings.Get(178308), HiddenStrings.Get(178322));

                    // Reading listedPropertyIDs[1] needs at least two items; a single bare item
                    // that gets this far throws IndexOutOfRangeException.
                    if (listedPropertyIDs[1] == HiddenStrings.Get(178328)
                        && !M0lLRs382rL08PZd6qV(pUOe003gynRO3iy218Z(HttpContext.Current), HiddenStrings.Get(178388))
                        && dr[HiddenStrings.Get(178412)].ToString().IndexOf(HiddenStrings.Get(178426)) >= 0
                        && parts[0].IndexOf(HiddenStrings.Get(178450)) < 0)
                    {
                        if (parts[0] == HiddenStrings.Get(178474))
                            parts[0] = HiddenStrings.Get(178480);
                        else if (parts[0].Length > 0)
                            parts[0] = parts[0] + HiddenStrings.Get(178504);
                    }

                    dr[HiddenStrings.Get(178530)] = parts[0];
                    continue;
                }

                // Split keeps every '=', so for "a=b=c" only "b" is used and the text after the
                // second '=' is dropped.
                parts[0] = parts[0].Trim();
                parts[1] = parts[1].Trim();
                string columnName = parts[0];
                string value = parts[1];

                // An empty value leaves the column as it was instead of clearing it.
                if (value == "")
                    continue;

                // For this one column, a fixed five-character offset is stripped or replaced
                // according to the value's leading text and, in the last case, the current
                // request.
                if (columnName == HiddenStrings.Get(178558))
                {
                    bool stripPrefix;
                    if (value.StartsWith(HiddenStrings.Get(178576)))
                        stripPrefix = false;
                    else if (!value.StartsWith(HiddenStrings.Get(178590)))
                        stripPrefix = true;
                    else
                        stripPrefix = !DQNVmwiOrymHFL5iwuJ(voZ2BtiAMseR2ohHl7d(huYZlX3DCXJaobgthYa(wIaBJLiX6Wp9kfdOdwI(HttpContext.Current)), HiddenStrings.Get(178604)), HiddenStrings.Get(178620));

                    if (stripPrefix)
                    {
                        if (value.StartsWith(HiddenStrings.Get(178636)))
                            value = value.Substring(5);
                    }
                    else
                        value = HiddenStrings.Get(178630) + value.Substring(5);
                }

                // The value can only be empty here after the Substring(5) rewrite above, and then
                // the column gets DBNull rather than an empty string.
                if (value == "")
                    dr[columnName] = DBNull.Value;
                else
                    dr[columnName] = value;
            }
        }
        #endregion

        #region CheckFormValue
        /// <summary>
        /// Leaves formValue unchanged unless one of the marker strings below is present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string CheckFormValue(string formValue, bool IsNew)
        {
            // New rows are checked against six items and existing rows against five; the item
            // count then picks one of three branches.
            int length = IsNew ? 6 : 5;

            if (formValue.IndexOf(HiddenStrings.Get(178650)) >= 0)
            {
                // If the second marker is missing, IndexOf returns -1 and Substring throws; the
                // empty catch then keeps formValue as it was.
                try
                {
                    String prefix = formValue.Substring(0, formValue.IndexOf(HiddenStrings.Get(178676)));
                    if (prefix != "")
                    {
                        String originalPrefix = prefix;
                        prefix = prefix.Replace(HiddenStrings.Get(178708), HiddenStrings.Get(178714));
                        // Replace changes every occurrence of the prefix text in formValue, not
                        // only the leading one.
                        formValue = formValue.Replace(originalPrefix, prefix);
                    }
                }
                catch
                {
                }
            }

            String[] items = formValue.Split(new char[] { ',' });

            if (items.Length >= length)
            {
                // Exactly the expected count: one marker can be rewritten, or something is
                // inserted in front of another marker.
                if (items.Length == length)
                {
                    if (formValue.IndexOf(HiddenStrings.Get(178802)) >= 0)
                    {
                        if (formValue.IndexOf(HiddenStrings.Get(178830)) != 0)
                            formValue = formValue.Replace(HiddenStrings.Get(178906), HiddenStrings.Get(178942));
                        else
                            formValue = formValue.Insert(formValue.IndexOf(HiddenStrings.Get(178860)), HiddenStrings.Get(178890));
                    }
                }
                else
                {
                    // This Substring sits outside any try, so if the marker is missing, the
                    // ArgumentOutOfRangeException reaches the caller.
                    String prefix = formValue.Substring(0, formValue.IndexOf(HiddenStrings.Get(178982)));

                    if (formValue.IndexOf(HiddenStrings.Get(179014)) < 0
                        || prefix != HiddenStrings.Get(179042))
                    {
                        if (prefix != string.Empty)
                        {
                            String originalPrefix = prefix;
                            prefix = prefix.Replace(HiddenStrings.Get(179180), HiddenStrings.Get(179186));
                            formValue = formValue.Replace(originalPrefix, prefix);
                        }
                    }
                    else if (prefix == HiddenStrings.Get(179050))
                    {
                        formValue = formValue.Replace(HiddenStrings.Get(179058), HiddenStrings.Get(179094));
                    }
                    else if (prefix == string.Empty)
                    {
                        formValue = formValue.Insert(formValue.IndexOf(HiddenStrings.Get(179134)), HiddenStrings.Get(179164));
                    }
                }
            }
            else if (formValue.IndexOf(HiddenStrings.Get(178728)) >= 0)
            {
                // Fewer items than expected: text is inserted in front of the marker, which the
                // check above has shown is present.
                formValue = formValue.Insert(formValue.IndexOf(HiddenStrings.Get(178756)), HiddenStrings.Get(178786));
            }

            return formValue;
        }
        #endregion


        #region GetObjectProperties
        /// <summary>
        /// Returns null when ObjectType is none of the three handled cases or when the built name
        /// does not resolve to a type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected PropertyInfo[] GetObjectProperties (ObjectTypes ObjectType, DataTable PropertiesTable)
        {
            PropertyInfo[] properties = null;
            Type objectType = null;

            switch (ObjectType)
            {
                case ObjectTypes.Page:
                    {
                        // Select(...)[0] throws IndexOutOfRangeException if the properties table
                        // has no row that matches the filter.
                        string valueRule = PropertiesTable.Select(HiddenStrings.Get(179200))[0][
                            HiddenStrings.Get(179262)].ToString();
                        string typeName = PropertiesTable.Select(HiddenStrings.Get(179276))[0][
                            HiddenStrings.Get(179318)].ToString();
                        ContentDataAccess da = new ContentDataAccess();
                        // Type.GetType without throwOnError returns null for a name it cannot
                        // resolve, which leads to the null result below.
                        objectType = Type.GetType(
                            GetPageTypeNamePrefix(da, typeName, ObjectType) + HiddenStrings.Get(179332) +
                            valueRule + HiddenStrings.Get(179350));
                        break;
                    }
                case ObjectTypes.Zone:
                    // Zone needs no table lookup because its type is fixed.
                    objectType = typeof(Zone);
                    break;
                case ObjectTypes.Part:
                    {
                        string partName = PropertiesTable.Select(HiddenStrings.Get(179364))[0][
                            HiddenStrings.Get(179418)].ToString();
                        ContentDataAccess da = new ContentDataAccess();
                        objectType = Type.GetType(
                            GetPartTypeNamePrefix(da) + HiddenStrings.Get(179432) +
                            partName + HiddenStrings.Get(179450));
                        break;
                    }
            }

            // GetProperties with no binding flags returns only public properties, both instance
            // and static.
            if (objectType != null)
                properties = objectType.GetProperties();

            return properties;
        }
        #endregion

    }
}
