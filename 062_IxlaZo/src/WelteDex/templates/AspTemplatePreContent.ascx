<%@ Control Language="C#" Inherits="IxlaZo.Web.AspTemplatePreContent" %>
<HTML>
<HEAD>
	<title>WelteDex</title>
</HEAD>
<BODY>
<h1>WelteDex</h1>
