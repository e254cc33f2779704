/*
 * Hosts the SHARP_CS import service. The constructor stores the configuration and log in
 * DDSHelper's static fields and builds a WorkQueue with a concurrency limit and event handlers
 * that only print. start blocks, sending heartbeats until the application is stopped.
 * executeWorkItem_loadRawData splits the area list and, on a pool thread, queues one import work
 * item per area. The statics are set before any work item exists, which matters because the work
 * item constructor reads them.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.sharp
{
    using System;
    using System.Transactions;
    using System.Reflection;
    using vs.com.dalbero.easbg.easbu.dci.ped.impl;
    using vs.com.dalbero.easbg.easbu.dci.ped.itf;
    using vs.com.dalbero.easbg.easbu.dci.ped.util;
    using vs.com.dalbero.pdss.skytiger.etl.sharp.itf;
    using vs.com.dalbero.pdss.skytiger.etl.util;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.itf;
    using System.Xml.Serialization;
    using vs.com.dalbero.pdss.skytiger.etl;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.helper;
    using vs.com.dalbero.easbg.easbu.dci.ped.db;
    using BlackHen.Threading;
    using System.Threading;


    public class EntryPoint : 
        DCIApplicationBase,
        ISkyTiger_SHARP_CSImport
    {
        /// <summary>
        /// A single queue is shared by all calls, so areas from separate requests are scheduled
        /// under the same SchRunCouLimit.
        /// </summary>
        private WorkQueue m_wq;
        
        //==========================================
        public EntryPoint(IDCIConfiguration idcic, IDCILog idcil)
            : base(idcic, idcil)
        {
            // These are set first because every DDSHelper property, and the work item constructor
            // through them, reads these fields.
            DDSHelper.IDCIConfiguration = idcic;
            DDSHelper.IDCILog = idcil;
            m_wq = new WorkQueue();
            // The configured value must parse as an Int16 (-32768 to 32767); a missing or
            // out-of-range value throws and the constructor fails.
            m_wq.SchRunCouLimit = Int16.Parse( idcic.GlobalParamMap["workqueue.SchRunCouLimit"] as string );
            m_wq.ChangedWorkItemState += new ChangedWorkItemStateEventHandler(m_wq_ChangedWorkItemState);
            m_wq.WorkQueueException += new ResourceExceptionEventHandler(m_wq_WorkQueueException);
            m_wq.WorkItemException += new ResourceExceptionEventHandler(m_wq_WorkItemException);
        }

        /// <summary>
        /// Only reports the error; the failed work item is not retried here.
        /// </summary>
        void m_wq_WorkItemException(object sender, ResourceExceptionEventArgs reea)
        {
            Console.WriteLine( "m_wq_WorkItemException(): called: {0}:\n{1}", 
                reea.Exception.Message, 
                DDSHelper.IsDebug ? reea.Exception.StackTrace : ""  );

            // A TimeoutException from a work item is reported as the DB being unreachable.
            if( reea.Exception is TimeoutException )
            {
                Console.WriteLine("m_wq_WorkItemException(): DB service can't be connected !!");
            }
        }

        void m_wq_WorkQueueException(object sender, ResourceExceptionEventArgs reea)
        {
            Console.WriteLine("m_wq_WorkQueueException(): called {0}:\n{1}",
                reea.Exception.Message, 
                DDSHelper.IsDebug ? reea.Exception.StackTrace : "" );
        }

        void m_wq_ChangedWorkItemState(object sender, ChangedWorkItemStateEventArgs cwisea)
        {
            // Reports each state change of every queued item.
            Console.WriteLine("m_wq_ChangedWorkItemState(): called: pre-state = {0}, curr-state = {1}", cwisea.PreviousState, cwisea.WorkItem.State);
        }

        //=========================================================================== 
        public override bool init()
        {
            // The base init is called before this class prints its message.
            base.init();
            System.Console.Out.WriteLine(System.Reflection.Assembly.GetExecutingAssembly().FullName + ": init() is called.");   
            return true;
        }

        //=========================================================================== 
        public override bool start()
        {
            base.start();
            System.Console.Out.WriteLine(System.Reflection.Assembly.GetExecutingAssembly().FullName + ": start() is called.");  

            //保持主线程运行
            // This blocks the calling thread until stop sets IsStopped, beating every 3 s; a
            // failed heartbeat is logged and the loop continues.
            while (!IsStopped)
            {
                #region Report the App state
                try
                {
                    this.DCIProcessLife.onHeartBeating();
                }
                catch (Exception exp)
                {
                    log((int)DCILogLevel.ERROR, "Intertimer_Tick(): DCIProcessLife.onHeartBeating(): is failed.\n" + exp);
                }
                #endregion


                System.Threading.Thread.Sleep(3000);
            }
            System.Console.Out.WriteLine("EntryPoint.Intertimer_Tick(): down.");

            return true;
        }

        //=========================================================================== 
        public override void stop()
        {
            base.stop();
        }

        //=========================================================================== 
        public int executeWorkItem_loadRawData(string sSessionID, string sSourceAreaNameList, int IsDataForFixing)
        {
            // Logs the request before the work is handed to a pool thread.
            Console.WriteLine("EntryPoint\\executeWorkItem_loadRawData(): SOURCE_TYPE = {0}, sSourceAreaNameList = {1}", RAW_DATA_SOURCE_TYPE.SHARP_CS, sSourceAreaNameList);

            // The work items are queued on a pool thread, so the call returns 1 at once; errors in
            // building items are logged there and never reach the caller.
            ThreadPool.QueueUserWorkItem( (oValue) =>
                {
                    try
                    {
                        //解析所有的 area，并为每个 area 單獨產生一個 workitem
                        string[] szSourceAreaName = sSourceAreaNameList.Split(',');
                        // "A,B" yields two items. Entries are not trimmed, so "A, B" gives the
                        // area " B", and a trailing comma yields an empty area name; both still
                        // produce items and file names.
                        foreach (var sSourceAreaName in szSourceAreaName)
                        {
                            m_wq.Add(new WorkItem_ReadRawDataAndInsertDB(
                                RAW_DATA_SOURCE_TYPE.SHARP_CS,
                                sSourceAreaName,
                                IsDataForFixing == 0 ? false : true ));
                            Console.WriteLine("EntryPoint\\executeWorkItem_loadRawData(): work item is enqueued.");
                        }
                    }
                    catch (Exception exp)
                    {
                        log((int)DCILogLevel.ERROR, "executeWorkItem_loadRawData(): work item is failed.\n" + exp);
                    }
                });

            // The result is always 1 and only means the request was accepted.
            return 1;
        }
        //===========================================================================
    }
}
