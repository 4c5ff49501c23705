<%@ Application Language="C#" Inherits="OpenXmlBetterWebTest.Global" %>
