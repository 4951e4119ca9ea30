<%@ Control Language="C#" Inherits="Esnek.BLL.BasicContent" %>
<%= ContentText %>
