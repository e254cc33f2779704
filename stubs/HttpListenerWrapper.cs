// Stand-in for the DCI host's HTTP listener: it gives the web service facade the application's
// Spring context.
namespace vs.com.dalbero.easbg.easbu.dci.wse
{
    using System;
    using Spring.Context;
    using Spring.Context.Support;

    public class HttpListenerWrapper : MarshalByRefObject
    {
        public static IApplicationContext SpringContext
        {
            get { return ContextRegistry.GetContext(); }
        }
    }
}
