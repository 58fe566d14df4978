<%@ Application Inherits="WelteDex.Global" Language="C#" %>
