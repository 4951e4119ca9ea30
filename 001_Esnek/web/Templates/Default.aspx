<%@ Page Language="C#" Inherits="Esnek.BLL.Page" %>
<%@ Register TagPrefix="esnek" Namespace="Esnek.BLL.WebControls" Assembly="Esnek" %>
<script runat="server">
    // Breadcrumbs builds its trail in its own OnInit, which runs before the page's.
    protected override void OnPreInit(EventArgs e)
    {
        Crumbs.CurrentPage = Path;
        base.OnPreInit(e);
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
</form>
</body>
</html>
