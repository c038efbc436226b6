<%@ WebHandler Language="C#" Class="SOLMERA.DragNDropUpload.Handlers.UploadHandlerImpl" %>
