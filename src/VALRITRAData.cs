/*
 * Runs the purchase-receipt query against Oracle and returns the rows in a table named WASTAMM.
 * GetEKGB reads the eight filter values from the caller's row, binds them to a single SELECT,
 * sends the command through Connect2Proxy and recodes two Chinese text columns. BuildVALRITRAData
 * only wraps that call. On a failure the caller gets an empty DataSet and the exception is logged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using INTEX.DataBase.Tools;
using ReflectionStudio.Core.Events;
using Microsoft.Office.Interop.Excel;
using System.Windows.Controls;
using System.Windows;
using ReflectionStudio.Core.Helpers;


namespace WPFExcelReport
{
    /// <summary>
    /// Data access for the purchase-receipt report; GetEKGB runs the filtered query and
    /// BuildVALRITRAData wraps it for the window.
    /// </summary>
    public class VALRITRAData:BaseFunction
    {
        public VALRITRAData()
            : base()
        {

        }
        public VALRITRAData(System.Collections.Generic.Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        { }



        public System.Data.DataSet GetEKGB(DataRow dwUI)
        {
            DataSet setReturn;
            //
            DataSet tempSet = new DataSet();
            string tableName = "WASTAMM";

            // Each of these columns must exist in dwUI's table. A missing one throws outside the
            // try block, so the caller's catch handles it.
            string FROMDNDATE = dwUI["FROMDNDATE"].ToString().Trim();
            string ENDDNDATE = dwUI["ENDDNDATE"].ToString().Trim();
            string FROMDATE = dwUI["FROMDATE"].ToString().Trim();
            string ENDDATE = dwUI["ENDDATE"].ToString().Trim();
            string KRS = dwUI["FKRS"].ToString().Trim();
            string LFD = dwUI["FLFD"].ToString().Trim();
            string SUPP = dwUI["SUPP"].ToString().Trim();
            string ART = dwUI["ARTICLE"].ToString().Trim();

            try
            {
                // A new command is created on every call, so parameters from an earlier query
                // never pile up on it.
                orlReadCommand = OracleDB.CreateCommand();
               

                // Sentinel values switch filters off: KRS 'AA', LFD '000000', SUPP '00000000' and
                // FROMDNDATE '0' with ENDDNDATE '99999999' match every row. The caller pads LFD to 6
                // and SUPP to 8 characters so real values compare against the stored codes.
                orlReadCommand.CommandText = @"SELECT * FROM (
  SELECT DISTINCT A.EKKAUFKRS||'-'||TO_NUMBER(A.EKKAUFLFD) AS ORDERNO,
  TO_NUMBER(A.EKKLIEFNR) AS SUPP,A.EKKBDAT,TRIM(C.LSNAME2) AS SUPPNAME,
  TRIM(utl_raw.cast_to_varchar2(B.EKPART)) AS ARTICLE,TRIM(E.GSHANDLNR) AS ARTDES,B.EKPME1*0.01 AS QTY,
  SUM(D.GPEINBRUT*0.01)OVER(PARTITION BY B.EKPAUFKRS,B.EKPAUFLFD,B.EKPAUFPOS,D.GPEINDAT) as INQTY,
  D.GPEINDAT,B.EKPPRME*0.001 AS PRICE,TRIM(A.EKKKNTRNRL) AS SCHEDNO
  FROM EKKOPF A,EKPOS B,LIEFDAT C,GPDAT D,GSDAT E
  WHERE A.EKKMANDANT = B.EKPMANDANT AND A.EKKAUFKRS = B.EKPAUFKRS 
  AND A.EKKAUFLFD = B.EKPAUFLFD AND A.EKKMANDANT = C.LSMANDANT 
  AND A.EKKLIEFNR = C.LSLIEFNR AND B.EKPMANDANT = D.GPMANDANT(+)
  AND B.EKPAUFKRS = D.GPBESTKRS(+) AND B.EKPAUFLFD = D.GPBESTLFD(+) 
  AND B.EKPAUFPOS = D.GPBESTPOS(+) AND B.EKPSA = 'PO' 
  AND B.EKPMANDANT = E.GSMANDANT 
  AND utl_raw.cast_to_varchar2(B.EKPART) = E.GSART 
  AND utl_raw.cast_to_varchar2(B.EKPVAR) = E.GSVAR 
  AND ( A.EKKAUFKRS = :KRS OR :KRS='AA' ) 
  AND ( A.EKKAUFLFD = :LFD OR :LFD='000000' ) 
  AND ( A.EKKLIEFNR = :SUPP OR :SUPP='00000000' ) 
  AND A.EKKBDAT >=TO_NUMBER(:FROMDATE) AND A.EKKBDAT <=TO_NUMBER(:ENDDATE) )
  WHERE ((GPEINDAT >=TO_NUMBER(:FROMDNDATE)  AND GPEINDAT <=TO_NUMBER(:ENDDNDATE)) OR (TO_NUMBER(:FROMDNDATE)=0 AND TO_NUMBER(:ENDDNDATE)=99999999))
  AND ARTICLE LIKE '%'||:ARTICLE||'%'
  order by GPEINDAT,ORDERNO ";
                // The inner query joins order header, positions, supplier, receipts and article
                // master. The (+) outer join keeps positions that have no receipt; their GPEINDAT
                // is null, and they pass the outer filter only when the receipt range is switched
                // off. INQTY sums receipts per position and receipt date, and DISTINCT collapses
                // the duplicate rows this produces. For example, receipts stored as 50000 and
                // 30000 on one day give one row with INQTY 800. Each named parameter is bound
                // once, even where it appears twice in the SQL.
                orlReadCommand.Parameters.Add("KRS", OracleType.Char).Value = KRS;
                orlReadCommand.Parameters.Add("LFD", OracleType.Char).Value = LFD;
                orlReadCommand.Parameters.Add("SUPP", OracleType.Char).Value = SUPP;
                orlReadCommand.Parameters.Add("FROMDATE", OracleType.VarChar).Value = FROMDATE;
                orlReadCommand.Parameters.Add("ENDDATE", OracleType.VarChar).Value = ENDDATE;
                orlReadCommand.Parameters.Add("FROMDNDATE", OracleType.VarChar).Value = FROMDNDATE;
                orlReadCommand.Parameters.Add("ENDDNDATE", OracleType.VarChar).Value = ENDDNDATE;
                // An empty article gives '%%' in the LIKE, which matches every non-null article.
                orlReadCommand.Parameters.Add("ARTICLE", OracleType.VarChar).Value = ART;
                setReturn = Connect2Proxy(orlReadCommand);
                if (setReturn.Tables.Count > 0)
                {
                    // Renamed so the window and the report can find the result under the name
                    // WASTAMM.
                    setReturn.Tables[0].TableName = tableName;
                    foreach (DataRow dw in setReturn.Tables[tableName].Rows)
                    {
                        // Both names arrive as GB2312 bytes read as Latin-1 characters. Turning
                        // each character back into its byte and decoding the bytes as GB2312
                        // yields the Chinese text.
                        byte[] bt = Encoding.GetEncoding("ISO-8859-1").GetBytes(dw["SUPPNAME"].ToString().Trim());
                        string newn = Encoding.GetEncoding("gb2312").GetString(bt);
                        dw["SUPPNAME"] = newn;

                        bt = Encoding.GetEncoding("ISO-8859-1").GetBytes(dw["ARTDES"].ToString().Trim());
                        newn = Encoding.GetEncoding("gb2312").GetString(bt);
                        dw["ARTDES"] = newn;              
                    }
                }
                // Merging into a separate set means an exception above leaves tempSet empty rather
                // than partly filled.
                tempSet.Merge(setReturn);

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return tempSet;

        }

        //准备Excel报表需要的数据集
        public System.Data.DataSet BuildVALRITRAData(DataRow dwUI)
        {
            DataSet tempDataSet = new DataSet();
            try
            {
                // GetEKGB logs its own query errors and returns an empty set, so this catch only
                // sees errors from reading dwUI or from the merge.
                tempDataSet.Merge(GetEKGB(dwUI));
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            return tempDataSet;
        }
    }
}
