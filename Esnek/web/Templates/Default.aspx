<%@ Page Language="C#" Inherits="Esnek.BLL.Page" %>
<%@ Register TagPrefix="esnek" Namespace="Esnek.BLL.WebControls" Assembly="Esnek" %>
<script runat="server">
    // Breadcrumbs builds its trail in its own OnInit, which runs before the page's.
    protected override void OnPreInit(EventArgs e)
    {
        Crumbs.CurrentPage = Path;
        base.OnPreInit(e);
    }

    // The zones of container 1 go into Zones1: the template names the container id itself, since
    // GetZoneContainerID (an HTML id to its container id) reads hidden strings.
    void Page_Init(object sender, EventArgs e)
    {
        System.Collections.Generic.List<Esnek.BLL.Zone> zones = new Esnek.DAL.ContentDataAccess().GetZonesRecursively("1", ID, UserProfile.ViewMode);
        if (zones != null)
            foreach (Esnek.BLL.Zone zone in zones)
                Zones1.Controls.Add(zone);
    }
</script>
<!DOCTYPE html>
<html>
<head><title><%= Title %></title></head>
<body>
<form runat="server">
<esnek:Menu runat="server" ID="MainMenu" MenuID="Home" RootPage="/" />
<esnek:AdminMenu runat="server" ID="EditorMenu" MenuID="Home" RootPage="/" />
<esnek:CategoryMenu runat="server" ID="Categories" MenuID="Home" RootPage="/" />
<esnek:Breadcrumbs runat="server" ID="Crumbs" RootPage="/" Seperator="/" />
<h1><%= Title %></h1>
<asp:PlaceHolder ID="Zones1" runat="server" />
</form>
</body>
</html>
