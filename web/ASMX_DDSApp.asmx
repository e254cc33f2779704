<%@ WebService Language="C#" Class="vs.com.dalbero.pdss.skytiger.etl.sharp.wse.ASMX_ISkyTiger_SHARP_CSImport" %>
