<%@ Page Language="C#" %>
<html><body><form runat="server">
<boe:SYVOTIXHierarchicalDataSource ID="categories" runat="server" Mode="Category" />
<asp:TreeView ID="tree" runat="server" DataSourceID="categories" ExpandDepth="3">
  <DataBindings><asp:TreeNodeBinding TextField="Title" ValueField="ID" ToolTipField="Type" /></DataBindings>
</asp:TreeView>
</form></body></html>
