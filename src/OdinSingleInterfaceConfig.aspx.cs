/*
 * Answers a request with one user's connection and service settings as delimited plain text, and
 * only on the first GET of the page. Page_Load calls SingleInterfaceDetails, which gets its
 * parameters from a plain, Base64-encoded or TDES-decrypted query string and picks a column list
 * from Product and NewsSInterface. It then calls stp_GetDietOdinConfiguration with an argument set
 * chosen by the menu and front-end flags. It copies the first result table into dtNew in that
 * column order, remapping sDPAutoHold on the way, and ProcessDataTable flattens dtNew into the
 * text written to the response. The fields hold the state these steps share.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using FT.GenericBL;
using System.Collections.Specialized;
using FT;
using FT.TradingBL;
using System.Web;
public partial class FrontEnd_OdinSingleInterfaceConfig : System.Web.UI.Page
{
    #region Variables
    String UserID = "";
    /// <summary>
    /// GroupID and OCUserID are never filled from the query string in this page, so the
    /// multi-argument procedure calls below pass empty strings for them.
    /// </summary>
    String GroupID = "";
    String OCUserID = "";

    /// <summary>
    /// These request values keep their empty defaults when the matching parameter is absent, and
    /// the branch tests below depend on that.
    /// </summary>
    String Product = "";
    String SInterface = "";
    String NewsSInterface = "";

    String nFrontEndType = "";
    string bDynamicMenuOnOff = "0"; //Hard coded, Only for DiETTradex
    String nLastUpdatedDate = "";

    /// <summary>
    /// These are the default field and row separators. The colsep and rowsep parameters can replace
    /// them, and they are used untrimmed.
    /// </summary>
    String colsep = "|";
    string rowsep = "\r\n";
    string strRes = string.Empty;
    /// <summary>
    /// dtNew gets one column per name in colSeq and one row per result row, so its column order is
    /// the order of the output fields.
    /// </summary>
    DataTable dtNew = new DataTable();

    /// <summary>
    /// This list gives the output field order for Diet with news enabled. It is the widest list,
    /// since it also carries sNewsMappedCategory. Every name must exist as a column in the
    /// procedure's first result table, or the copy loop throws.
    /// </summary>
    String colSeqDiet = "sDealerId" +
                        "|sDealerName" +
                        "|sInteractiveIPAddress" +
                        "|sInteractivePort" +
                        "|sBcastTCPIPAddress" +
                        "|sBcastTCPIPPort" +
                        "|sBcastGrpAddress" +
                        "|sBcastUDPIPAddress" +
                        "|sBcastUDPIPPort" +
                        "|sDisableTCPBcast" +
                        "|sRemoteHostName" +
                        "|sInteractiveRemoteHostName" +
                        "|sAutoReconnect" +
                        "|sAutoReconnectTries" +
                        "|sAutoReconnectTimeout" +
                        "|sEnableUnicast" +
                        "|sRecvBufferSize" +
                        "|sSendBufferSize" +
                        "|sTypeOfPacking" +
                        "|sOCInteractiveIPAddress" +
                        "|sOCInteractivePort" +
                        "|sOCBroadcastIP" +
                        "|sOCBroadcastPort" +
                        "|sPathDotTxt" +
                        "|sBrokerInfoDotTxt" +
                        "|sClientInfoDotTxt" +
                        "|sAuthenticateDietURL" +
                        "|sNewsRemoteHostName" +
                        "|sNewsAutoReconnect" +
                        "|sNewsAutoReconnectTries" +
                        "|sNewsAutoReconnectTimeout" +
                        "|sNewsDisableTCPBcast" +
                        "|sNewsEnableUnicast" +
                        "|sNewsTypeOfPacking" +
                        "|sNewsRecvBufferSize" +
                        "|sNewsSendBufferSize" +
                        "|sNewsBcastTCPIPAddress" +
                        "|sNewsBcastTCPIPPort" +
                        "|sNewsBcastGrpAddress" +
                        "|sNewsBcastUDPIPAddress" +
                        "|sNewsBcastUDPIPPort" +
                        "|sNewsTickerPlantHistoryURL" +
                        "|sNewsDowJonesJHistoryURL" +
                        "|sNewsInHouseHistoryURL" +
                        "|sNewsTickerPlantStoryURL" +
                        "|sNewsDowJonesStoryURL" +
                        "|sNewsInHouseStoryURL" +
                        "|bFTPStatus" +
                        "|sFTPServerName" +
                        "|sFTPUserName" +
                        "|sFTPPassword" +
                        "|sChartsURL" +
                        "|sForgotPwdURL" +
                        "|sNewsMappedCategory" +
                        "|sSecInteractiveIPAddress" +
                        "|sSecInteractivePort" +
                        "|sSecInteractiveRemoteHostName" +
                        "|sSecBcastTCPIPAddress" +
                        "|sSecBcastTCPIPPort" +
                        "|sSecBcastUDPIPAddress" +
                        "|sSecBcastUDPIPPort" +
                        "|sSecBcastRemoteHostName" +
                        "|bFIUStatus" +
                        "|sFIURL" +
                        "|nLinkLastModifiedDate" +
                        "|sMDAaSURL" +
                        "|bMDAaSStatus" +
                        "|sDPAutoHold" +
                        "|sFTPPort" +
                        "|sFTPConnectionType" +
                        "|nEncryptionType" +
                        "|nReadWriteMode";

    /// <summary>
    /// This list holds the same fields as the Diet list, minus sNewsMappedCategory. It is used for
    /// TWS with news enabled.
    /// </summary>
    String colSeqTWS = "sDealerId" +
                        "|sDealerName" +
                        "|sInteractiveIPAddress" +
                        "|sInteractivePort" +
                        "|sBcastTCPIPAddress" +
                        "|sBcastTCPIPPort" +
                        "|sBcastGrpAddress" +
                        "|sBcastUDPIPAddress" +
                        "|sBcastUDPIPPort" +
                        "|sDisableTCPBcast" +
                        "|sRemoteHostName" +
                        "|sInteractiveRemoteHostName" +
                        "|sAutoReconnect" +
                        "|sAutoReconnectTries" +
                        "|sAutoReconnectTimeout" +
                        "|sEnableUnicast" +
                        "|sRecvBufferSize" +
                        "|sSendBufferSize" +
                        "|sTypeOfPacking" +
                        "|sOCInteractiveIPAddress" +
                        "|sOCInteractivePort" +
                        "|sOCBroadcastIP" +
                        "|sOCBroadcastPort" +
                        "|sPathDotTxt" +
                        "|sBrokerInfoDotTxt" +
                        "|sClientInfoDotTxt" +
                        "|sAuthenticateDietURL" +
                        "|sNewsRemoteHostName" +
                        "|sNewsAutoReconnect" +
                        "|sNewsAutoReconnectTries" +
                        "|sNewsAutoReconnectTimeout" +
                        "|sNewsDisableTCPBcast" +
                        "|sNewsEnableUnicast" +
                        "|sNewsTypeOfPacking" +
                        "|sNewsRecvBufferSize" +
                        "|sNewsSendBufferSize" +
                        "|sNewsBcastTCPIPAddress" +
                        "|sNewsBcastTCPIPPort" +
                        "|sNewsBcastGrpAddress" +
                        "|sNewsBcastUDPIPAddress" +
                        "|sNewsBcastUDPIPPort" +
                        "|sNewsTickerPlantHistoryURL" +
                        "|sNewsDowJonesJHistoryURL" +
                        "|sNewsInHouseHistoryURL" +
                        "|sNewsTickerPlantStoryURL" +
                        "|sNewsDowJonesStoryURL" +
                        "|sNewsInHouseStoryURL" +
                        "|bFTPStatus" +
                        "|sFTPServerName" +
                        "|sFTPUserName" +
                        "|sFTPPassword" +
                        "|sChartsURL" +
                        "|sForgotPwdURL" +
                        "|sSecInteractiveIPAddress" +
                        "|sSecInteractivePort" +
                        "|sSecInteractiveRemoteHostName" +
                        "|sSecBcastTCPIPAddress" +
                        "|sSecBcastTCPIPPort" +
                        "|sSecBcastUDPIPAddress" +
                        "|sSecBcastUDPIPPort" +
                        "|sSecBcastRemoteHostName" +
                        "|bFIUStatus" +
                        "|sFIURL" +
                        "|nLinkLastModifiedDate" +
                        "|sMDAaSURL" +
                        "|bMDAaSStatus" +
                        "|sDPAutoHold" +
                        "|sFTPPort" +
                        "|sFTPConnectionType" +
                        "|nEncryptionType" +
                        "|nReadWriteMode";

    /// <summary>
    /// This fallback list leaves out every sNews field and sNewsMappedCategory, so clients without
    /// a news interface get fewer fields per row.
    /// </summary>
    String colSeqDef = "sDealerId" +
                        "|sDealerName" +
                        "|sInteractiveIPAddress" +
                        "|sInteractivePort" +
                        "|sBcastTCPIPAddress" +
                        "|sBcastTCPIPPort" +
                        "|sBcastGrpAddress" +
                        "|sBcastUDPIPAddress" +
                        "|sBcastUDPIPPort" +
                        "|sDisableTCPBcast" +
                        "|sRemoteHostName" +
                        "|sInteractiveRemoteHostName" +
                        "|sAutoReconnect" +
                        "|sAutoReconnectTries" +
                        "|sAutoReconnectTimeout" +
                        "|sEnableUnicast" +
                        "|sRecvBufferSize" +
                        "|sSendBufferSize" +
                        "|sTypeOfPacking" +
                        "|sOCInteractiveIPAddress" +
                        "|sOCInteractivePort" +
                        "|sOCBroadcastIP" +
                        "|sOCBroadcastPort" +
                        "|sPathDotTxt" +
                        "|sBrokerInfoDotTxt" +
                        "|sClientInfoDotTxt" +
                        "|sAuthenticateDietURL" +
                        "|bFTPStatus" +
                        "|sFTPServerName" +
                        "|sFTPUserName" +
                        "|sFTPPassword" +
                        "|sChartsURL" +
                        "|sForgotPwdURL" +
                        "|sSecInteractiveIPAddress" +
                        "|sSecInteractivePort" +
                        "|sSecInteractiveRemoteHostName" +
                        "|sSecBcastTCPIPAddress" +
                        "|sSecBcastTCPIPPort" +
                        "|sSecBcastUDPIPAddress" +
                        "|sSecBcastUDPIPPort" +
                        "|sSecBcastRemoteHostName" +
                        "|bFIUStatus" +
                        "|sFIURL" +
                        "|nLinkLastModifiedDate" +
                        "|sMDAaSURL" +
                        "|bMDAaSStatus" +
                        "|sDPAutoHold" +
                        "|sFTPPort" +
                        "|sFTPConnectionType" +
                        "|nEncryptionType" +
                        "|nReadWriteMode";

    /// <summary>
    /// It is set to one of the three lists above before any columns are built.
    /// </summary>
    String colSeq = "";

    DataSet dsRes = new DataSet();

    /// <summary>
    /// It starts empty, so if type is 1 or 2 and enct is missing, every lookup below returns null
    /// and all defaults stay in place.
    /// </summary>
    private System.Collections.Specialized.NameValueCollection nvQS = new System.Collections.Specialized.NameValueCollection();

    #endregion

    #region Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Output is produced only on the initial request. A postback writes nothing from this
        // page.
        if (!Page.IsPostBack)
        {
            SingleInterfaceDetails();
        }
    }

    #endregion

    #region UserDefined

    /// <summary>
    /// It returns true on every path, so the result does not signal success. Output is written only
    /// when the procedure returns rows. When a param parameter is present, the method does nothing.
    /// </summary>
    public bool SingleInterfaceDetails()
    {
        if (Request.QueryString["param"] == null)
        {
            try
            {
                string _nType = Request.QueryString["type"];

                // A type of 1 means Base64-encoded parameters in enct and 2 means TDES-encrypted
                // ones. Any other type, or none, reads the parameters straight from the URL.
                if (_nType == "1" || _nType == "2")
                {
                    if (Request.QueryString["enct"] != null)
                    {
                        string qValues = Request.QueryString["enct"];

                        if (_nType == "1")
                        {
                            string _DecryptedText = string.Empty;
                            byte[] binaryData = null;

                            // Invalid Base64 is swallowed here, which leaves _DecryptedText empty.
                            // ParseQueryString then yields an empty collection, and the request
                            // runs with default values.
                            try
                            {
                                binaryData = System.Convert.FromBase64String(qValues);
                            }
                            catch
                            {
                                //Invalid Base64 encoded string                                
                            }
                            if (binaryData != null)
                            {
                                // The decoded bytes are read as ASCII before being parsed as
                                // name=value pairs.
                                _DecryptedText = System.Text.Encoding.ASCII.GetString(binaryData);
                            }

                            LogWriter.WriteLog("OdinSingleInterfaceConfig.aspx", "SingleInterfaceDetails", "Base64 decoded QS: " + _DecryptedText, "FE");

                            nvQS = HttpUtility.ParseQueryString(_DecryptedText);
                        }
                        else if (_nType == "2")
                        {
                            // The decrypted text is parsed as a query string. The key comes from
                            // ConfigManager.WAVE_API_KEY.
                            nvQS = HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(qValues, ConfigManager.WAVE_API_KEY));
                            LogWriter.WriteLog("OdinSingleInterfaceConfig.aspx", "SingleInterfaceDetails", "TDES decrypt QS: " + string.Join("|", nvQS), "FE");
                        }
                    }
                }
                else
                { //DO NOT DELETE. Required to support backward combatibility with Depth EXE
                    nvQS = Request.QueryString;
                    LogWriter.WriteLog("OdinSingleInterfaceConfig.aspx", "SingleInterfaceDetails", "Backward Compatible: " + string.Join("|", nvQS), "FE");
                }

                // Each parameter is optional and trimmed. Missing ones keep the field defaults set
                // above.
                if (nvQS["UserID"] != null)
                {
                    UserID = nvQS["UserID"].Trim();
                }
                if (nvQS["Product"] != null)
                {
                    Product = nvQS["Product"].Trim();
                }
                if (nvQS["SInterface"] != null)
                {
                    SInterface = nvQS["SInterface"].Trim();
                }
                if (nvQS["NewsSInterface"] != null)
                {
                    NewsSInterface = nvQS["NewsSInterface"].Trim();
                }
                if (nvQS["nFrontEndType"] != null)
                {
                    nFrontEndType = nvQS["nFrontEndType"].Trim();			//0 - Adapter, 1 - Trades
                }

                if (nvQS["bDynamicMenuOnOff"] != null)
                {
                    bDynamicMenuOnOff = nvQS["bDynamicMenuOnOff"].Trim();		//nFrontEndType should not be considered when it is OFF
                }

                if (nvQS["nLastUpdatedDate"] != null)
                {
                    nLastUpdatedDate = nvQS["nLastUpdatedDate"].Trim();
                }

                // The separators are taken untrimmed, so whitespace separators such as a tab
                // survive.
                if (nvQS["colsep"] != null)
                {
                    colsep = nvQS["colsep"];
                }
                if (nvQS["rowsep"] != null)
                {
                    rowsep = nvQS["rowsep"];
                }

                #region For DiET News
                // An absent NewsSInterface is "", not "0", so news counts as enabled unless it is
                // explicitly 0. For example, Product=Diet with no NewsSInterface selects
                // colSeqDiet, while any Product other than Diet or TWS always gets colSeqDef.
                if (NewsSInterface != "0" && Product == "Diet")
                {
                    colSeq = colSeqDiet;
                    //include News interface fields
                }
                else if (NewsSInterface != "0" && Product == "TWS")
                {
                    colSeq = colSeqTWS;
                    //include News interface fields
                }
                else
                {
                    colSeq = colSeqDef;
                }
                #endregion

                string[] colSeqAry = colSeq.Trim().Split('|');
                // The check only guards against a single-name list. All three lists have many
                // names, so columns are always added.
                if (colSeqAry.Length > 1)
                {
                    for (int i = 0; i < colSeqAry.Length; i++)
                    {
                        dtNew.Columns.Add(colSeqAry[i].Trim());
                    }
                }

                Database _Database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

                // The flags pick the procedure's arguments. With bDynamicMenuOnOff absent (default
                // "0"), or "1" with no nFrontEndType, only UserID is passed. Otherwise a non-empty
                // nLastUpdatedDate adds a fifth argument.
                if (bDynamicMenuOnOff == "0")
                {
                    dsRes = _Database.ExecuteDataSet("stp_GetDietOdinConfiguration", UserID);
                }
                else if (bDynamicMenuOnOff == "1" && nFrontEndType == "")
                {
                    dsRes = _Database.ExecuteDataSet("stp_GetDietOdinConfiguration", UserID);
                }
                else if (nLastUpdatedDate != "")
                {
                    // Convert.ToInt32 throws on an empty or non-numeric nFrontEndType or
                    // nLastUpdatedDate. For example, bDynamicMenuOnOff=2 with no nFrontEndType
                    // fails here, and the outer catch only logs it, so nothing is written.
                    dsRes = _Database.ExecuteDataSet("stp_GetDietOdinConfiguration",
                        UserID, GroupID, OCUserID, System.Convert.ToInt32(nFrontEndType),
                            System.Convert.ToInt32(nLastUpdatedDate));
                }
                else
                {
                    // In this branch a missing front-end type becomes "0" so that the conversion
                    // succeeds.
                    if (nFrontEndType.Length == 0)
                    {
                        nFrontEndType = "0";
                    }
                    dsRes = _Database.ExecuteDataSet("stp_GetDietOdinConfiguration", UserID, GroupID, OCUserID, System.Convert.ToInt32(nFrontEndType));
                }

                // Only the first result table is read. Any further tables the procedure returns
                // are ignored.
                if (dsRes != null && dsRes.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsRes.Tables[0].Rows.Count; i++)
                    {
                        // The row is added before it is filled, so dtNew.Rows[i] below refers to
                        // this same new row.
                        DataRow dr = dtNew.NewRow();
                        dtNew.Rows.Add(dr);

                        for (int j = 0; j < colSeqAry.Length; j++)
                        {
                            // sDPAutoHold is rewritten in the source row before it is copied.
                            // Empty becomes OFF, MANUAL becomes ON and ON becomes AUTO, and other
                            // values pass through unchanged. The else-if chain keeps ON from being
                            // turned into AUTO after MANUAL has just been mapped to ON.
                            if ("sDPAutoHold" == colSeqAry[j].Trim())
                            {
                                if (dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()].ToString().Length == 0)
                                {
                                    dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()] = "OFF";
                                }
                                else if (dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()].ToString() == "MANUAL")
                                {
                                    dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()] = "ON";
                                }
                                else if (dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()].ToString() == "ON")
                                {
                                    dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()] = "AUTO";
                                }
                            }
                            // Values are copied by column name, so the source column order does
                            // not matter. A name missing from the result table throws and ends the
                            // request through the outer catch.
                            dtNew.Rows[i][colSeqAry[j].Trim()] = dsRes.Tables[0].Rows[i][colSeqAry[j].Trim()];
                        }
                    }
                    // The flattened text is written raw to the response, with no other markup from
                    // this method.
                    strRes = ProcessDataTable(dtNew, colsep, rowsep);
                    Page.Response.Write(strRes);
                    return true;
                }
                else
                {
                    // With no rows the text is only kept in strRes, and the response body stays
                    // empty.
                    strRes = "No record found";
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with the full exception, and the method still returns
                // true.
                FT.LogWriter.WriteLog("OdinSingleInterfaceConfig.aspx", "SingleInterfaceDetails", ex.ToString(), "FE");
            }
        }
        return true;
    }

    /// <summary>
    /// It turns each row into its values followed by colsep, with the last field included, and puts
    /// rowsep between rows but not after the last one. For example, rows (a,b) and (c,d) with "|"
    /// and "\r\n" give "a|b|\r\nc|d|". Values use ToString, so DBNull becomes an empty field.
    /// </summary>
    public static string ProcessDataTable(DataTable dt, string colsep, string rowsep)
    {
        String str = string.Empty;
        try
        {
            int colCount = dt.Columns.Count;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Because of this check, rowsep goes only between rows. It relies on the first row
                // having appended at least one field.
                if (sb.Length != 0)
                {
                    sb.Append(rowsep);
                }

                for (int j = 0; j < colCount; j++)
                {
                    sb.Append(dt.Rows[i][j].ToString()).Append(colsep);
                }
            }
            str = sb.ToString();
        }
        catch (Exception)
        {
        }
        // An empty table returns an empty string. An exception inside the loop is swallowed, and
        // the method then returns an empty string rather than partial text.
        return str;
    }
    #endregion
}
