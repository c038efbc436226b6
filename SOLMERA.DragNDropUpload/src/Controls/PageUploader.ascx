<%@ Control Language="C#" Inherits="SOLMERA.DragNDropUpload.Controls.PageUploadsManager" %>
<% if (PageIsUsable) { %>
<script type="text/javascript">
    var SOLMERA_DNDUpload = {
        targets: <%= TargetsJSON %>,
        limits: <%= UploaderLimitsJSON %>,
        progressMode: "<%= ProgressMode %>"
    };
</script>
<% } %>
