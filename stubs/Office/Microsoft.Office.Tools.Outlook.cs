// Stand-in for the VSTO runtime's Outlook add-in types (Microsoft.Office.Tools.Outlook): the add-in
// base class, the factory the host hands to the add-in, and the form region base types.
using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory
    {
        RibbonFactory GetRibbonFactory();
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItem,
            string primaryCookie, string identifier, object containerComponent);
    }

    public interface IFormRegion
    {
    }

    public class FormRegionCollectionBase
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list)
        {
        }
    }

    public class OutlookAddInBase
    {
        private readonly IServiceProvider serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        /// <summary>
        /// The host item (the Outlook Application for the cookie "Application") comes from the
        /// host's service provider.
        /// </summary>
        protected T GetHostItem<T>(Type type, string cookie)
        {
            return (T)serviceProvider.GetService(type);
        }

        /// <summary>
        /// Called by the host once the add-in is constructed.
        /// </summary>
        public void HostStartup()
        {
            Initialize();
            FinishInitialization();
            Startup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the host when Outlook closes or unloads the add-in.
        /// </summary>
        public void HostShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}
