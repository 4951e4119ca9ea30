<%@ Control Language="C#" CodeFile="PartWithZones.ascx.cs" Inherits="Esnek.Templates.Parts.PartWithZones" %>
