<%@ Page Language="C#" %>
<%@ Register TagPrefix="esnek" Namespace="Esnek.BLL.WebControls" Assembly="Esnek" %>
<html>
<head><title>Kayıt</title></head>
<body>
<form runat="server">
<asp:Literal ID="Errors" runat="server" />
<esnek:CreateUserWizard ID="Wizard" runat="server" ErrorMessageControlID="Errors">
  <UserName Title="Kullanıcı adı :" IsRequired="true" ErrorText="<ul><li>Kullanıcı adı gerekli.</li>" />
  <Name Title="Ad :" />
  <Surname Title="Soyad :" />
  <Email Title="Email :" IsRequired="true" ErrorText="<ul><li>Email gerekli.</li>" />
  <Password Title="Şifre :" IsRequired="true" ErrorText="<ul><li>Şifre gerekli.</li>" />
  <UserRoles Title="Roller :" />
  <SubmitButton Text="Kaydol" />
</esnek:CreateUserWizard>
</form>
</body>
</html>
