<%@ Application Codebehind="Global.asax.cs" Inherits="pelnoLio.WebApiApplication" Language="C#" %>
