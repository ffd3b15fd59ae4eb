/*
 * Wraps a browse service accessor so callers can reach the project, relation, application and
 * access-control browse services, with each getter returning null instead of throwing when its
 * source is missing. The system browse service is read from the accessor once, in the constructor.
 * The project lookups go through it: GetVPProjectInfo scans the project group's projects for a
 * name, and GetVPProjectBrowser turns that match's Id into a project browser. Disconnect drops
 * only the accessor reference, so afterwards the relation, application and access-control getters
 * return null while the project lookups keep using the cached system service.
 */
using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse;
using Welbetor.IA.iPCS.ChronusENG.Services;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.System;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Relation;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.AccessControl;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Application;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    public class BrowserFactory
    {
        /// <summary>
        /// Member variables
        /// </summary>
        IBrowseServiceAccessor browserServiceAccessor;
        ISystemBrowseService systemBrowserService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="accesor"></param>
        public BrowserFactory(IBrowseServiceAccessor accesor)
        {
            // A null accessor is rejected because the constructor reads its System property
            // straight away; the later null checks on the accessor only come into play after
            // Disconnect.
            if (accesor == null)
            {
                throw new ArgumentNullException("IBrowseServiceAccessor cannot be null.");
            }
            this.browserServiceAccessor = accesor;
            this.systemBrowserService = this.browserServiceAccessor.System;
        }

        /// <summary>
        /// Release user resource
        /// </summary>
        public void Disconnect()
        {
            if (this.browserServiceAccessor != null)
            {
                // Only the reference is dropped; nothing on the accessor itself is closed or
                // disposed.
                this.browserServiceAccessor = null;
            }
        }

        /// <summary>
        /// Access to SystemBrowseService and return ProjectGroupBrowser
        /// </summary>
        /// <returns>Project Group Browser</returns>
        private IVPProjectGroupBrowser GetVPProjectGroupBrowser()
        {
            IVPProjectGroupBrowser projGroupBrowser = null;
            // Null only when the accessor's System property was null at construction; the group
            // browser is requested anew on every call, not cached.
            if (this.systemBrowserService != null)
            {
                // Get a project group browser.  
                projGroupBrowser = systemBrowserService.GetProjectGroup<IVPProjectGroupBrowser>();
            }
            return projGroupBrowser;
        }

        /// <summary>
        /// Get current visual project object
        /// </summary>
        /// <param name="projectName"> project name</param>
        /// <returns>visual project object</returns>
        public IVPProjectBrowser GetVPProjectBrowser(string projectName)
        {
            ISystemProjectInfo info = null;
            IVPProjectBrowser browser=null;
            // The group browser is fetched here and fetched again inside GetVPProjectInfo; both
            // calls go to the same cached system service.
            IVPProjectGroupBrowser projGroupBrowser = this.GetVPProjectGroupBrowser();

            info = this.GetVPProjectInfo(projectName);

            // A null info covers an unknown name as well as a missing group browser or project
            // list, so no project browser is requested in any of those cases.
            if (info != null)
            {
                browser = projGroupBrowser.GetProjectBrowser(info.Id);
            }
            return browser;
        }

        /// <summary>
        /// Get system project information
        /// </summary>
        /// <param name="projectName">project</param>
        /// <returns>system project object</returns>
        public ISystemProjectInfo GetVPProjectInfo(string projectName)
        {
            IEnumerable<ISystemProjectInfo> projects = null;
            ISystemProjectInfo info = null;

            IVPProjectGroupBrowser projGroupBrowser = this.GetVPProjectGroupBrowser();
            if (projGroupBrowser != null)
            {
                projects = projGroupBrowser.GetProjects();
            }

            if(projects!=null)
            {
                // Linear scan that stops at the first match, so two projects whose names differ
                // only in case resolve to whichever the enumeration yields first.
                foreach(ISystemProjectInfo project in projects)
                {
                    // Ordinal, case-insensitive comparison on the inner Name string: asking for
                    // "pjt01" matches a project named "PJT01", and a null projectName never
                    // matches.
                    if(project.Name.Name.Equals(projectName,StringComparison.OrdinalIgnoreCase))
                    {
                        info=project;
                        break;
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Get and return RelationBrowser
        /// </summary>
        /// <returns>Relation Browser</returns>
        public IRelationBrowseService GetRelationBrowser()
        {
            IRelationBrowseService _relationBrowser = null;
            // The accessor property is read on every call, so this yields null once Disconnect has
            // run.
            if (null != browserServiceAccessor)
            {
                _relationBrowser = browserServiceAccessor.Relation;
            }
            return _relationBrowser;

        }

        /// <summary>
        /// Get ApplicationBrowseService
        /// </summary>
        /// <returns>IApplicationBrowseService</returns>
        public IApplicationBrowseService GetApplicationBrowser()
        {
            IApplicationBrowseService _appBrowser = null;
            if (null != browserServiceAccessor)
            {
                _appBrowser = browserServiceAccessor.Application;
            }
            return _appBrowser;
        }

        /// <summary>
        /// Get AccessControlService
        /// </summary>
        /// <returns>IAccessControlService</returns>
        public IAccessControlService GetAccessControlService()
        {
            IAccessControlService _accessControlService = null;

            if (null != browserServiceAccessor)
            {
                _accessControlService = browserServiceAccessor.AccessControl;
            }

            return _accessControlService;
        }
    }
}
