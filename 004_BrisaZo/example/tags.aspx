<%@ Page Language="C#" %>
<%@ Import Namespace="BrisaZo" %>
<html>
<head><title>ColorTags</title></head>
<body><%= ColorTags.HotTags(Convert.ToInt32(Request.QueryString["num"])) %></body>
</html>
