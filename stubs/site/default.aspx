<%@ Page Language="C#" %>
<%@ Register TagPrefix="WebParts" Namespace="System.Web.UI.WebControls.WebParts" Assembly="WebPartManager" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="OfficeWebControls" Namespace="Microsoft.Office.Server.WebControls" Assembly="Microsoft.Office.DocumentManagement" %>
<%@ Register TagPrefix="SOLMERA" TagName="PageUploader" Src="~/_controltemplates/SOLMERA.DNDUpload/PageUploader.ascx" %>
<%-- Stand-in for a SharePoint page of the stand-in site (see README): its web parts, and the uploader control
     where a SharePoint page carries it. --%>
<!DOCTYPE html>
<html>
<head>
    <title>Stand-in SharePoint page</title>
    <SOLMERA:PageUploader runat="server" />
</head>
<body>
    <WebParts:WebPartManager runat="server" />
    <WebPartPages:ListViewWebPart runat="server" Qualifier="WPQ2" Title="Shared Documents"
        ListName="{3ef88dbf-ba93-4732-8e6c-5a13baa52d57}" />
    <WebPartPages:XsltListViewWebPart runat="server" Qualifier="WPQ3" Title="Project documents"
        WebId="ec33e7fb-bc6f-4d0b-8198-46c0581a1058" ListName="{5727f467-c1c4-46f0-97ea-89dbc211cb8b}" />
    <WebPartPages:ListViewWebPart runat="server" Qualifier="WPQ4" Title="Policies" ChromeState="Minimized"
        ListName="{ee0802c6-aa0a-4792-9c42-90a99e986693}" />
    <WebPartPages:ListViewWebPart runat="server" Qualifier="WPQ5" Title="Announcements"
        ListName="{3296f4db-8c16-4bd3-b73d-dba53fe3d900}" />
    <WebPartPages:XsltListViewWebPart runat="server" Qualifier="WPQ6" Title="Restricted"
        ListName="{c719efeb-5fdc-476f-9615-7a91c69d865c}" />
    <OfficeWebControls:DocumentSetContentsWebPart runat="server" Qualifier="WPQ7" Title="Proposal document set"
        WebId="ec33e7fb-bc6f-4d0b-8198-46c0581a1058" ListName="{5727f467-c1c4-46f0-97ea-89dbc211cb8b}"
        DocumentSetUrl="/projects/Documents/Proposal" />
</body>
</html>
