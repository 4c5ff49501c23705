<%@ WebService Language="C#" Class="OpenXmlWebBetter.service.WebService1" %>
