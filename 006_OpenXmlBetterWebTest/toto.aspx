<%@ Page Language="C#" AutoEventWireup="false" Inherits="OpenXmlBetterWebTest.toto" %>
