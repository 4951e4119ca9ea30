using System;
using System.IO;
using System.Web;
using Esnek.DAL;
using HtmlAgilityPack;

public static partial class CommonMethods
{
    /// <summary>
    /// The HTML of one zone as the site shows it: the zone's page is run through its template for
    /// the site of the requested address, and the element carrying the zone's ID (the
    /// zGroupRecord attribute zones get outside the published view) is cut out. Empty when the
    /// page holds no such element.
    /// </summary>
    public static string GetZoneHtml(string ZoneID, Uri RequestUrl)
    {
        ContentDataAccess dal = new ContentDataAccess();
        string pageID = dal.GetPageIDByZoneID(ZoneID);
        Esnek.BLL.Page page = LoadPage(pageID, dal.GetPageTemplateName(pageID), dal.GetTemplatesPath(RequestUrl.AbsolutePath));

        using (StringWriter writer = new StringWriter())
        {
            HttpContext.Current.Server.Execute(page, writer, false);
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(writer.ToString());
            HtmlNode zone = document.DocumentNode.SelectSingleNode("//*[@zgrouprecord='" + ZoneID.Replace("'", "") + "']");
            return zone == null ? string.Empty : zone.OuterHtml;
        }
    }
}
