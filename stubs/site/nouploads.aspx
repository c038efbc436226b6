<%@ Page Language="C#" %>
<%@ Register TagPrefix="WebParts" Namespace="System.Web.UI.WebControls.WebParts" Assembly="WebPartManager" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="SOLMERA" TagName="PageUploader" Src="~/_controltemplates/SOLMERA.DNDUpload/PageUploader.ascx" %>
<%-- Stand-in for a SharePoint page (see README) whose list views take no files. --%>
<!DOCTYPE html>
<html>
<head>
    <title>Stand-in SharePoint page without upload targets</title>
    <SOLMERA:PageUploader runat="server" />
</head>
<body>
    <WebParts:WebPartManager runat="server" />
    <WebPartPages:ListViewWebPart runat="server" Qualifier="WPQ2" Title="Announcements"
        ListName="{3296f4db-8c16-4bd3-b73d-dba53fe3d900}" />
    <WebPartPages:XsltListViewWebPart runat="server" Qualifier="WPQ3" Title="Restricted"
        ListName="{c719efeb-5fdc-476f-9615-7a91c69d865c}" />
</body>
</html>
