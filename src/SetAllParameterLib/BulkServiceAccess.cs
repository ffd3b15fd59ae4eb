namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Welbetor.IA.iPCS.ChronusENG.Services;
    using Welbetor.IA.iPCS.ChronusENG.Services.Browse;
    using Welbetor.IA.iPCS.ChronusENG.Services.Engineered;
    using Welbetor.IA.iPCS.ChronusENG.Services.Engineered.TuningParameter;
    using Welbetor.IA.iPCS.ChronusENG.Services.Urp_;

    /// <summary>
    /// class of Bulk Service Accessor
    /// </summary>
    public class BulkServiceAccess  
    {
        /// <summary>
        ///  The engineered service accessor.
        /// </summary>
        private IEngineeredServiceAccessor engineeredServiceAccessor;

        /// <summary>
        ///  The Engineered Container Factory.
        /// </summary>
        private IEngineeredContainerFactory bulkContainerFactory;

        /// <summary>
        /// The UrpHelper
        /// </summary>
        private IUrpHelper urpHelper;

        /// <summary>
        /// Initializes a new instance of the BulkServiceAccess class.
        /// </summary>
        /// <param name="engineeredService">The engineered Service</param>
        /// <param name="helper">The UrpHelper.</param>
       public BulkServiceAccess(IEngineeredServiceAccessor engineeredService, IUrpHelper helper)
        {
            if (engineeredService == null)
            {
                throw new ArgumentNullException("bulkServiceAccessor", "Bulk Service Accessor can not be null");
            }

            if (helper == null)
            {
                throw new ArgumentNullException("urphelper", "IUrpHelper cannot be null");
            }

            this.engineeredServiceAccessor = engineeredService;
            this.urpHelper = helper;
            // The factory is built over the same helper passed in, so container creation and Urp
            // lookup share one helper.
            this.bulkContainerFactory = new EngineeredContainerFactory(this.urpHelper);
        }

       /// <summary>
        /// Gets the BulkContainerFactory.
        /// </summary>
        /// <value>The bulk container factory.</value>
        public IEngineeredContainerFactory BulkContainerFactory
        {
            get
            {
                return this.bulkContainerFactory;
            }
        }

       /// <summary>
        /// method for GetTuningParameterStocker
        /// </summary>
        /// <param name="fileList">list of Urp</param>
        /// <returns>BulkProcedureStocker data</returns>
        public ITuningParameterStocker GetTuningParameterStocker(IList<Urp> fileList)
        {
            ITuningParameterStocker returnValue = null;
            // Returns null for a null list and after Disconnect; callers must handle a null
            // stocker.
            if (fileList != null && this.engineeredServiceAccessor != null)
            {
                returnValue = this.engineeredServiceAccessor.GetLatestTuningParameterStocker(fileList);
            }

            return returnValue;
        }

        /// <summary>
        /// method for Disconnect
        /// </summary>
        public void Disconnect()
        {
            if (this.engineeredServiceAccessor != null)
            {
                // Only the service accessor is dropped; the helper and BulkContainerFactory stay
                // usable after Disconnect.
                this.engineeredServiceAccessor = null;
            }
        }

        /// <summary>
        /// Gets the tuning parameter Urp.
        /// </summary>
        /// <param name="AlarmAttributeUrp">The Alarm Attribute Urp.</param>
        /// <returns>Urp path for tuning parameter</returns>
        public Urp GetTuningParameterUrp(Urp AlarmAttributeUrp)
        {
            // Keeps the folder part including its trailing backslash, so "A\\B\\alarm.xml" gives
            // "A\\B\\" before the file name is added. With no backslash, LastIndexOf gives -1, the
            // length becomes 0 and only the tuning parameter file name remains. AlarmAttributeUrp
            // must not be null.
            string tuningParameterRelativePath = AlarmAttributeUrp.RelativePath.Substring(0, AlarmAttributeUrp.RelativePath.LastIndexOf('\\') + 1);
            tuningParameterRelativePath += Misc.TUNING_PARAMETER_XML;
            // The helper must also implement IUrpCreator, or this cast throws
            // InvalidCastException.
            return ((IUrpCreator)this.urpHelper).CreateUrp(tuningParameterRelativePath);
        }
       
    }
}
