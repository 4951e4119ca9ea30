<%@ Page Language="C#" %>
<html>
<head><title>Giriş</title></head>
<body>
<form runat="server">
<asp:Login ID="SignIn" runat="server" />
</form>
</body>
</html>
