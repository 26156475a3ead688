<%@ Application Codebehind="Global.asax.cs" Inherits="AutomationStudioAPI.WebApiApplication" Language="C#" %>
