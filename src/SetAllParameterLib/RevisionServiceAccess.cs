namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG;
    using Welbetor.IA.iPCS.ChronusENG.Services;
    using Welbetor.IA.iPCS.ChronusENG.Services.ChangeSet;
    using Welbetor.IA.iPCS.ChronusENG.Services.Revision;
    using Welbetor.IA.iPCS.ChronusENG.Services.Revision.Label;

    /// <summary>
    /// class for revision service accessor.
    /// </summary>
    public class RevisionServiceAccess
    {
        /// <summary>
        /// The revision accessor.
        /// </summary>
        private IRevisionServiceAccessor revisionAccessor;

        /// <summary>
        /// The property handle.
        /// </summary>
        private PropertyHandler propertyHandle;

        /// <summary>
        /// Initializes a new instance of the <see cref="RevisionServiceAccess" /> class.
        /// </summary>
        /// <param name="revisionServiceAccessor">The revision service accessor.</param>
        public RevisionServiceAccess(IRevisionServiceAccessor revisionServiceAccessor)
        {
            if (revisionServiceAccessor == null)
            {
                throw new ArgumentNullException("revisionServiceAccessor", "Revision Accessor can not be null");
            }

            this.revisionAccessor = revisionServiceAccessor;
            // Initialize runs once, before PropertyHandler is built over the accessor, so the
            // handler never sees an uninitialised accessor.
            this.revisionAccessor.Initialize();
            this.propertyHandle = new PropertyHandler(this.revisionAccessor);
        }

        /// <summary>
        /// Gets the property handle.
        /// </summary>
        /// <value>
        /// The property handle.
        /// </value>
        public PropertyHandler PropertyHandle
        {
            get
            {
                return this.propertyHandle;
            }
        }

        /// <summary>
        /// Disconnect sets the revision accessor to null.
        /// </summary>
        public void Disconnect()
        {
            if (this.revisionAccessor != null)
            {
                // Only this field is cleared; PropertyHandle keeps the handler created in the
                // constructor.
                this.revisionAccessor = null;
            }
        }

        /// <summary>
        /// method for SetLabel
        /// </summary>
        /// <param name="labelInfo">Changeable Label Information</param>
        /// <returns>true or false</returns>
        public bool SetLabel(ChangeableLabelInfo labelInfo)
        {
            bool returnValue = false;

            if (this.revisionAccessor == null)
            {
                return false;
            }

            LabelId labelIdValue = this.revisionAccessor.CreateLabel(labelInfo);

            // Both sides are cast to GuidBase so the comparison uses the operator chosen for
            // GuidBase; a null LabelId counts as no label created.
            if ((GuidBase)labelIdValue != (GuidBase)null)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// method to get the latest files
        /// </summary>
        /// <param name="targetUrpSet">list of target Urps</param>
        /// <returns>true or false</returns>
        public bool GetLatest(IList<Urp> targetUrpSet)
        {
            if (this.revisionAccessor == null || targetUrpSet == null)
            {
                return false;
            }

            // Conflicts resolve to the repository copy, so local edits to these files can be
            // replaced by the repository version.
            SyncWorkingCopyWithRepositoryArgs syncWorkingCopyWithRepositoryArgs = new SyncWorkingCopyWithRepositoryArgs(false, ConflictResolutionOption.ReplaceByRepository);

            this.revisionAccessor.SyncWorkingCopyWithRepository(targetUrpSet, syncWorkingCopyWithRepositoryArgs);

            // True means the sync was requested, not that every file changed; errors from the sync
            // propagate as exceptions.
            return true;
        }

        /// <summary>
        /// gets generation property of the Urp
        /// </summary>
        /// <param name="urpList">list of Urps</param>
        /// <param name="propertyMap">dictionary object contains the status of Urps</param>
        /// <returns>true or false</returns>
        public bool GetFileGenerationProperty(IList<Urp> urpList, out IDictionary<Urp, string> propertyMap)
        {
            // The out value must be set on every path; it stays null whenever false is returned.
            propertyMap = null;
            if (this.revisionAccessor == null || urpList == null)
            {
                return false;
            }

            // Maps each Urp to its generation status text, read from the repository rather than
            // the working copy.
            propertyMap = this.revisionAccessor.GetPropertyFromRepository(urpList, FilePropertyHelper.GenerationStatus);

            return true;
        }
    }
}
