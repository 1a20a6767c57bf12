<%@ Application Codebehind="Global.asax.cs" Inherits="ReqRespTagDetails.WebApiApplication" Language="C#" %>
