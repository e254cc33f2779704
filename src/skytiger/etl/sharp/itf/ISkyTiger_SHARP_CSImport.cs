/*
 * SOAP contract for the single import call, implemented by EntryPoint and by the ASMX wrapper that
 * forwards to it.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.sharp.itf
{
    using System.Web.Services;

    /// <summary>

    /// 接口类的定义是为了給RPC程序一个应该遵守约定的接口

    /// </summary>

    [WebServiceBinding(Name = "ISkyTiger_SHARP_CSImport", Namespace = "http://ws.vendor.example/pdss/skytiger/ISkyTiger_SHARP_CSImport", ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    public interface ISkyTiger_SHARP_CSImport
    {
        /// <summary>
        /// The call only queues work, so its result says nothing about import success.
        /// </summary>
        [WebMethod(Description = "載入Excel File資料") ]
        int executeWorkItem_loadRawData(string sSessionID, string sSourceAreaNameList, int IsDataForFixing);
    }
}
