<%@ Page Language="C#" %>
<html><body><form runat="server">
<boe:SYVOTIXHierarchicalDataSource ID="folders" runat="server" Mode="Folder" Home="Home" />
<asp:TreeView ID="tree" runat="server" DataSourceID="folders" ExpandDepth="3">
  <DataBindings><asp:TreeNodeBinding TextField="Title" ValueField="ID" ToolTipField="Type" /></DataBindings>
</asp:TreeView>
</form></body></html>
