/*
 * Checks that the host's start-up code brings up the application held by the Spring context. The
 * test waits for two successive heartbeats and checks the init and start lines in the captured
 * console output, then stops the host and checks the stop flag and the closing log line.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.tests
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using vs.com.dalbero.easbg.easbu.dci.ped.impl;
    using vs.com.dalbero.easbg.easbu.dci.wse;
    using Xunit;

    public class HostTests
    {
        [Fact]
        public void TheHostStartsTheApplicationWhichBeatsUntilStopped()
        {
            // Reading Import.Host runs Import's static constructor, which starts the application,
            // so this line has to come before GetObject.
            var hlw = Import.Host;
            var app = (DCIApplicationBase)HttpListenerWrapper.SpringContext.GetObject("SkyTiger_SHARP_CSImportApp");
            var HeartBeat = waitForBeatAfter(app, default(DateTime));
            waitForBeatAfter(app, HeartBeat);
            Assert.Contains(": init() is called.", Import.output());
            Assert.Contains(": start() is called.", Import.output());

            hlw.stop();

            Assert.True(app.IsStopped);
            Assert.Contains("EntryPoint.Intertimer_Tick(): down.", Import.output());
        }

        /// <summary>
        /// Polls every 100 ms until LastHeartBeat is later than Previous, then returns it;
        /// default(DateTime) accepts any first beat, and the assert fails the test after 10 seconds
        /// without a beat.
        /// </summary>
        private static DateTime waitForBeatAfter(DCIApplicationBase app, DateTime Previous)
        {
            var sw = Stopwatch.StartNew();
            while (app.DCIProcessLife.LastHeartBeat <= Previous)
            {
                Assert.True(sw.Elapsed.TotalSeconds < 10, "no heartbeat");
                Thread.Sleep(100);
            }
            return app.DCIProcessLife.LastHeartBeat;
        }
    }
}
