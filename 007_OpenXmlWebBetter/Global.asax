<%@ Application Language="C#" Inherits="OpenXmlWebBetter.Global" %>
