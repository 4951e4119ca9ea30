<%@ Page Language="C#" Inherits="Esnek.BLL.Page" %>
<!DOCTYPE html>
<html>
<head><title><%= Title %></title></head>
<body>
<form runat="server">
<h1><%= Title %></h1>
</form>
</body>
</html>
