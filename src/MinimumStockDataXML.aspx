<%@ Page Language="C#" Inherits="Inventory_DataXML_MinimumStockDataXML" %>
