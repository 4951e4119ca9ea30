using System;
using System.Collections.Generic;
using System.Web;
using System.Collections.Specialized;

namespace Esnek.BLL
{
    public partial class GenericHandler : IHttpHandler, IObjectHandler
    {
        public void WrapZones(HttpContext context)
        {
            if (Sabit.Values.Flag(432)) return;

            Int32 index = 0;
            List<ZoneItem> lt = new List<ZoneItem>();
            NameValueCollection query = context.Request.QueryString;

            #region Fill Items
            while (query[Sabit.Values.Text(150926) + index.ToString()] != null)
            {
                string[] pairs = query[Sabit.Values.Text(150866) + index.ToString()].Split(',');

                string zoneId = null;
                string cssClass = null;
                string width = null;
                string height = null;
                string margin = null;
                string padding = null;
                string skin = null;

                foreach (string pair in pairs)
                {
                    string[] arr = pair.Split('_');
                    string key = arr[0];

                    #region Set Dictionary Object
                    if (Cache.ZoneKeys == null)
                    {
                        Dictionary<string, int> dct = new Dictionary<string, int>(7);

                        dct.Add(Sabit.Values.Text(150874), 0);
                        dct.Add(Sabit.Values.Text(150882), 1);
                        dct.Add(Sabit.Values.Text(150888), 2);
                        dct.Add(Sabit.Values.Text(150896), 3);
                        dct.Add(Sabit.Values.Text(150904), 4);
                        dct.Add(Sabit.Values.Text(150912), 5);
                        dct.Add(Sabit.Values.Text(150920), 6);

                        Cache.ZoneKeys = dct;
                    }
                    #endregion

                    Int32 position;
                    if (!Cache.ZoneKeys.TryGetValue(key, out position)) continue;

                    switch (position)
                    {
                        case 0:
                            zoneId = arr[1];
                            break;

                        case 1:
                            cssClass = arr[1];
                            break;

                        case 2:
                            width = arr[1];
                            break;

                        case 3:
                            height = arr[1];
                            break;

                        case 4:
                            margin = arr[1];
                            break;

                        case 5:
                            padding = arr[1];
                            break;

                        case 6:
                            skin = arr[1];
                            break;
                    }
                }

                Zone zone;
                if (index <= 0)
                    zone = new Zone();
                else
                    zone = repository.GetZone(zoneId);

                lt.Add(new ZoneItem
                {
                    Zone = zone,
                    Width = width,
                    Height = height,
                    Margin = margin,
                    Padding = padding,
                    CssClass = cssClass,
                    Skin = skin
                });

                index++;
            }
            #endregion

            #region Update Zones
            Int32 maxLevel = 0;
            for (index = 1; index < lt.Count; index++)
            {
                ZoneItem tb = lt[index];

                bool hasWidth = false;
                bool hasHeight = false;
                bool hasMargin = false;
                bool hasPadding = false;

                foreach (CssStyles cs in tb.Zone.CssStyles.Controls)
                {
                    if (cs.StyleName == Sabit.Values.Text(150934))
                    {
                        hasWidth = true;
                        if (cs.StyleValue != tb.Width)
                            repository.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(150958), tb.Width);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(150982))
                    {
                        hasHeight = true;
                        if (cs.StyleValue != tb.Height)
                            repository.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(151012), tb.Height);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151036))
                    {
                        hasMargin = true;
                        if (cs.StyleValue != tb.Margin)
                            repository.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(151062), tb.Margin);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151086))
                    {
                        hasPadding = true;
                        if (cs.StyleValue != tb.Padding)
                            repository.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(151114), tb.Padding);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151138) && tb.CssClass != string.Empty && tb.CssClass != Sabit.Values.Text(151152))
                    {
                        repository.RemoveControlFactoryProperty(cs.ID);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151158) && tb.Skin != string.Empty)
                    {
                        repository.RemoveControlFactoryProperty(cs.ID);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151182))
                    {
                        int level = 0;
                        int.TryParse(cs.StyleValue, out level);
                        if (level > maxLevel) maxLevel = level;
                    }
                }

                if (!hasWidth && tb.Width != Sabit.Values.Text(151200))
                    repository.AddCssStyle(tb.Zone, tb.Zone.CssStyles.ID, Sabit.Values.Text(151206), tb.Width);

                if (!hasHeight && tb.Height != Sabit.Values.Text(151230))
                    repository.AddCssStyle(tb.Zone, tb.Zone.CssStyles.ID, Sabit.Values.Text(151236), tb.Height);

                if (!hasMargin && tb.Margin != Sabit.Values.Text(151266))
                    repository.AddCssStyle(tb.Zone, tb.Zone.CssStyles.ID, Sabit.Values.Text(151272), tb.Margin);

                if (!hasPadding && tb.Padding != Sabit.Values.Text(151298))
                    repository.AddCssStyle(tb.Zone, tb.Zone.CssStyles.ID, Sabit.Values.Text(151304), tb.Padding);

                if (Convert.ToString(tb.Zone.CssClass) != tb.CssClass + Sabit.Values.Text(151332) && tb.CssClass != Sabit.Values.Text(151340) && tb.CssClass != string.Empty)
                    repository.UpdateObjectProperty(tb.Zone.ID, Sabit.Values.Text(151346), Sabit.Values.Text(151360) + tb.CssClass, ObjectTypes.Zone);

                if (Convert.ToString(tb.Zone.Skin) != tb.Skin && tb.Skin != string.Empty)
                {
                    try
                    {
                        repository.UpdateObjectProperty(tb.Zone.ID, Sabit.Values.Text(151376), Sabit.Values.Text(151398) + tb.Skin, ObjectTypes.Zone);
                    }
                    catch
                    {
                        if (!repository.ObjectPropertyExists(tb.Zone.ID, Sabit.Values.Text(151424), ObjectTypes.Zone))
                            repository.InsertObjectProperty(tb.Zone.ID, Sabit.Values.Text(151446), Sabit.Values.Text(151468) + tb.Skin, ObjectTypes.Zone, Sabit.Values.Text(151494), tb.Zone.PageID, tb.Zone.ID);
                    }
                }
            }
            #endregion

            #region Set Zone
            ZoneItem wrapper = lt[0];
            ZoneItem first = lt[1];

            wrapper.Zone = new Zone();
            wrapper.Zone.OwnerID = first.Zone.OwnerID;
            wrapper.Zone.PageID = first.Zone.PageID;
            wrapper.Zone.BlockName = first.Zone.BlockName;
            wrapper.Zone.SortNo = first.Zone.SortNo;
            ((ZoneBase)wrapper.Zone).Inheritance = ((ZoneBase)first.Zone).Inheritance;
            wrapper.Zone.ZoneContainerID = first.Zone.ZoneContainerID;
            wrapper.Zone.IsSystem = false;
            wrapper.Zone.IsActive = true;
            wrapper.Zone.CssStyles = new ControlFactory();

            CssStyles cssTemp;
            if (wrapper.Width != Sabit.Values.Text(151514))
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151520);
                cssTemp.StyleValue = wrapper.Width;
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            if (wrapper.Margin != Sabit.Values.Text(151544))
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151550);
                cssTemp.StyleValue = wrapper.Margin;
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            if (wrapper.Padding != Sabit.Values.Text(151576))
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151582);
                cssTemp.StyleValue = wrapper.Padding;
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            if (maxLevel > 0)
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151610);
                cssTemp.StyleValue = maxLevel.ToString();
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            wrapper.Zone.CssClass = Sabit.Values.Text(151628) + wrapper.CssClass;
            wrapper.Zone.Skin = Sabit.Values.Text(151644) + wrapper.Skin;

            repository.AddZone(wrapper.Zone);
            #endregion

            for (index = 1; index < lt.Count; index++)
            {
                ZoneItem tbCopy = lt[index];
                tbCopy.Zone.OwnerID = wrapper.Zone.ID;
                repository.UpdateZoneOwner(tbCopy.Zone);
            }

            context.Response.Write(Sabit.Values.Text(151670));
            context.Response.End();
        }
    }
}
