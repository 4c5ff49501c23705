<%@ WebService Language="C#" Class="OpenXmlBetterWebTest.service.WebService1" %>
