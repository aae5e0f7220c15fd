// Stand-in for Outlook's loading of a VSTO add-in: the factory and service provider that the
// runtime hands to the add-in, its construction, start and shutdown.
using System;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace OutlookStandIn
{
    public static class AddInHost
    {
        /// <summary>
        /// Constructs the add-in class with its (Factory, IServiceProvider) constructor and starts it.
        /// </summary>
        public static OutlookAddInBase Start(Type addInType, OutlookApplication app)
        {
            OutlookAddInBase addIn = (OutlookAddInBase)Activator.CreateInstance(addInType, new HostFactory(), new HostServices(app));
            addIn.HostStartup();
            return addIn;
        }

        public static void Stop(OutlookAddInBase addIn)
        {
            addIn.HostShutdown();
        }

        private class HostFactory : Factory
        {
            public RibbonFactory GetRibbonFactory()
            {
                return new HostRibbonFactory();
            }

            public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItem,
                string primaryCookie, string identifier, object containerComponent)
            {
                return new CustomTaskPaneCollection();
            }
        }

        private class HostRibbonFactory : RibbonFactory
        {
        }

        private class HostServices : IServiceProvider
        {
            private readonly OutlookApplication app;

            public HostServices(OutlookApplication app)
            {
                this.app = app;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(Application) ? app : null;
            }
        }
    }
}
