<%@ Page Language="C#" Inherits="OpenXmlWebBetter.treeTemplateView" %>
