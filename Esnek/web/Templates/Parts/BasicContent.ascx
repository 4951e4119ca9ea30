<%@ Control Language="C#" CodeFile="BasicContent.ascx.cs" Inherits="Esnek.Templates.Parts.BasicContent" %>
<%= ContentText %>
