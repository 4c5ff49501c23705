<%@ Page Language="C#" AutoEventWireup="false" Inherits="OpenXmlWebBetter.file" %>
