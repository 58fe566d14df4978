<%@ Control Language="C#" Inherits="IxlaZo.Web.AspTemplatePostContent" %>
<p><a href="<%= virtualServerName %>">Home</a></p>
</BODY>
</HTML>
