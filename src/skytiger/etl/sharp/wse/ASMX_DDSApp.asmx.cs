/*
 * ASMX web service that forwards the import call to the Spring-managed application object, looking
 * it up by name from the HTTP listener's context on every call.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.sharp.wse
{
	using System;
	using System.Web;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Data.OleDb;
	using System.Xml.Serialization;  
	using vs.com.dalbero.easbg.easbu.dci.ped.itf;
	using vs.com.dalbero.easbg.easbu.dci.ped.wse;
	using vs.com.dalbero.easbg.easbu.dci.ped.util;
    using vs.com.dalbero.easbg.easbu.dci.wse;
    using vs.com.dalbero.pdss.skytiger.etl.sharp.itf;
    using vs.com.dalbero.pdss.skytiger.etl.util;
    using Spring.Context;
    using Spring.Context.Support;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.itf;



    public class ASMX_ISkyTiger_SHARP_CSImport : System.Web.Services.WebService, 
        ISkyTiger_SHARP_CSImport
    {  
        public int executeWorkItem_loadRawData(string sSessionID, string sSourceAreaNameList, int IsDataForFixing)
        {
            // Returns as soon as the application has queued the work.
            return IMyApp.executeWorkItem_loadRawData(sSessionID, sSourceAreaNameList, IsDataForFixing);
        }

        //---------------------------------------------------------------------------
        public String ClientIP
        {
            get
            {
                // Works only while HttpContext.Current is set, that is, during a request.
                return HttpContext.Current.Request.UserHostAddress;  
            }
        }
        //---------------------------------------------------------------------------
        public ISkyTiger_SHARP_CSImport IMyApp             //类定义的远端方法（本机调用，非直接提供服务
        {
            get
            {
                var dci = vs.com.dalbero.easbg.easbu.dci.wse.HttpListenerWrapper.SpringContext;
                // If the named object does not implement the interface, the as-cast yields null
                // and the forwarding call throws NullReferenceException.
                return (dci as IApplicationContext).GetObject("SkyTiger_SHARP_CSImportApp") as ISkyTiger_SHARP_CSImport;
            }
        }

        //---------------------------------------------------------------------------
        private DCISoapHeader _dciSoapHeaderNode = null;
        /// <summary>
        /// Plain holder for the SOAP header object.
        /// </summary>
        public DCISoapHeader DCISoapHeaderNode
        {
            get
            {
                return _dciSoapHeaderNode;
            }
            set
            {
                _dciSoapHeaderNode = value;
            }
        }
    }
}
