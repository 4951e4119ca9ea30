<%@ Application Inherits="Esnek.BLL.HttpApplication" Language="C#" %>
