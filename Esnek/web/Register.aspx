<%@ Page Language="C#" %>
<%@ Register TagPrefix="esnek" Namespace="Esnek.BLL.WebControls" Assembly="Esnek" %>
<script runat="server">
void Wizard_UserCreated(object sender, CreateUserErrorEventArgs e)
{
    if (e.CreateUserError == MembershipCreateStatus.Success) Errors.Text = "Kaydınız yapıldı.";
    else if (e.CreateUserError == MembershipCreateStatus.DuplicateUserName) Errors.Text = "<ul><li>Bu kullanıcı adı alınmış.</li></ul>";
    else if (e.CreateUserError == MembershipCreateStatus.InvalidEmail) Errors.Text = "<ul><li>Email geçersiz.</li></ul>";
    else if (e.CreateUserError == MembershipCreateStatus.InvalidPassword) Errors.Text = "<ul><li>Şifre geçersiz.</li></ul>";
}
</script>
<html>
<head><title>Kayıt</title></head>
<body>
<form runat="server">
<asp:Literal ID="Errors" runat="server" />
<esnek:CreateUserWizard ID="Wizard" runat="server" ErrorMessageControlID="Errors" OnUserCreated="Wizard_UserCreated">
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
