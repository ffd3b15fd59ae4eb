/*
 * Connects to a server session, loads the server's project definitions into a dictionary keyed by
 * upper-cased project id, and opens one project by building the browse, revision and bulk-service
 * wrappers from that session. Calls must follow an order: Connect sets serverSession,
 * GetProjectList uses that session to fill projectDefinitions, and OpenProject and
 * GetChronusProjectName then read that dictionary. Disconnect tears down the wrappers and the
 * session that OpenProject and Connect created. Most failures from the server library are
 * re-thrown as InvalidOperationException, with the original as the inner exception.
 */
using System.Linq;
using Welbetor.IA.iPCS.ChronusENG.Services;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse;
using Welbetor.IA.iPCS.ChronusENG.Services.Engineered;
using Welbetor.IA.iPCS.ChronusENG.Services.Project.Explore;
using Welbetor.IA.iPCS.ChronusENG.Services.Revision;
using Welbetor.IA.iPCS.Platform.Infra.Common;
using Exception = System.Exception;
using InvalidOperationException = System.InvalidOperationException;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// class for server service 
    /// </summary>
    public class ServerService
    {
        #region Fields

        /// <summary>
        /// The isConnected flag value
        /// </summary>
        private bool isConnected; //// set the flag if the server is connected.

        /// <summary>
        /// Server session
        /// </summary>
        private IServerSession serverSession;

        /// <summary>
        /// ServiceAccessorManager Interface
        /// </summary>
        private IServiceAccessorManager serviceAccessorManager;

        /// <summary>
        /// BrowserFactory instance
        /// </summary>
        private BrowserFactory browserFactory;

        /// <summary>
        /// BulkServiceAccess instance
        /// </summary>
        private BulkServiceAccess bulkServiceAccess;

        /// <summary>
        /// RevisionServiceAccess instance
        /// </summary>
        private RevisionServiceAccess revisionAccessor;

        /// <summary>
        /// The project definition dictionary
        /// </summary>
        private Dictionary<string, IProjectDefinition> projectDefinitions;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ServerService class.
        /// </summary>
        public ServerService()
        {
            // The dictionary starts empty, so OpenProject returns false and GetChronusProjectName
            // returns an empty string until GetProjectList has filled it.
            this.projectDefinitions = new Dictionary<string, IProjectDefinition>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether Is Connected
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.isConnected;
            }
        }

        /// <summary>
        /// Gets BrowserFactory
        /// </summary>
        public BrowserFactory BrowserFactory
        {
            get
            {
                return this.browserFactory;
            }
        }

        /// <summary>
        /// Gets RevisionServiceAccessor
        /// </summary>
        public RevisionServiceAccess RevisionServiceAccessor
        {
            get
            {
                return this.revisionAccessor;
            }
        }

        /// <summary>
        /// Gets BulkServiceAccessor
        /// </summary>
        public BulkServiceAccess BulkServiceAccessor
        {
            get
            {
                return this.bulkServiceAccess;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// to Connect To Server
        /// </summary>
        /// <param name="serverAddress">The server address</param>
        /// <param name="port">The port number</param>
        /// <param name="workingFolder">The working folder</param>
        /// <returns>Returns the result whether the server is connected or not</returns>
        public bool Connect(string serverAddress, string port, string workingFolder)
        {
            bool returnValue = false;
            if (string.IsNullOrEmpty(serverAddress))
            {
                throw new ArgumentException("Server Address is invalid");
            }

            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentException("Port Number is invalid");
            }

            uint portNumber;
            // Parsing into uint rejects signs, non-digits and values above uint.MaxValue, so
            // "8080" gives 8080 while "-1" or "80a" throws.
            if (!uint.TryParse(port, out portNumber))
            {
                throw new ArgumentException("Port Number is invalid");
            }

            try
            {
                // The connected flag is set only after CreateSession returns, so if any step here
                // throws, the flag keeps its earlier value.
                ServiceSessionConfiguration serviceSessionConfiguration = new ServiceSessionConfiguration(serverAddress, portNumber);
                ISessionManager sessionManager = new SessionManager(serviceSessionConfiguration, workingFolder);
                this.serverSession = sessionManager.CreateSession(SessionType.Multi);
                this.isConnected = true;
                returnValue = true;
            }
            catch (UriFormatException ex)
            {
                // Each failure type gets a fixed message, and the caught exception is kept as the
                // inner exception so its details are not lost.
                throw new InvalidOperationException("Server Address is invalid", ex);
            }
            catch (SecurityAccessDeniedException ex)
            {
                throw new InvalidOperationException("No access right to Server", ex);
            }
            catch (Welbetor.IA.iPCS.ChronusENG.Services.TimeoutException ex)
            {
                throw new InvalidOperationException("Server is busy", ex);
            }
            catch (CommunicationException ex)
            {
                throw new InvalidOperationException("Server Address is invalid", ex);
            }
            catch (InvalidOperationException ex)
            {
                // This catches InvalidOperationException raised while the session is being set up
                // and re-throws it with the address message.
                throw new InvalidOperationException("Server Address is invalid", ex);
            }
            catch (Exception ex)
            {
                // For any other failure, the original message is passed on unchanged.
                throw new InvalidOperationException(ex.Message, ex);
            }

            // This line is reached only after a successful session, because every failure path
            // above throws, so the method returns true or throws.
            return returnValue;
        }

        /// <summary>
        /// to Disconnect the Server
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // The wrappers are disconnected first and the session is disposed last; each step
                // is skipped if OpenProject or Connect never set that field.
                if (this.browserFactory != null)
                {
                    this.browserFactory.Disconnect();
                }

                if (this.bulkServiceAccess != null)
                {
                    this.bulkServiceAccess.Disconnect();
                }

                if (this.revisionAccessor != null)
                {
                    this.revisionAccessor.Disconnect();
                }

                if (this.serverSession != null)
                {
                    ((IDisposable)this.serverSession).Dispose();
                    // The field is cleared after disposal, so a second Disconnect call skips the
                    // dispose.
                    this.serverSession = null;
                }

                // The flag is cleared only after every step above succeeds.
                this.isConnected = false;
            }
            catch (Exception)
            {
                // Any teardown error is replaced by a general Exception without an inner
                // exception, and isConnected keeps its value in that case.
                throw new Exception("Error on Disconnecting Server");
            }
        }

        /// <summary>
        /// gets Project List
        /// </summary>
        /// <returns>true or false</returns>
        public bool GetProjectList()
        {
            bool returnValue = true;
            // The old list is dropped before the server is queried, so a false return or an
            // exception leaves no earlier projects to open.
            this.projectDefinitions.Clear();
            try
            {
                // Connect must have succeeded first, because serverSession is used here without a
                // check.
                IProjectExploreServiceAccessor projectExploreServiceAccessor = this.serverSession.CreateProjectExploreServiceAccessor();
                if (projectExploreServiceAccessor == null)
                {
                    return false;
                }

                IProjectList projectList = projectExploreServiceAccessor.GetProjectList();
                if (projectList == null)
                {
                    return false;
                }

                IEnumerable<IProjectDefinition> projects = projectList.Projects;
                if (projects == null)
                {
                    return false;
                }

                foreach (IProjectDefinition projDef in projects)
                {
                    if (projDef == null)
                    {
                        continue;
                    }

                    // Keys are upper-cased so that OpenProject and GetChronusProjectName, which
                    // upper-case their argument as well, match "abc" and "ABC" alike. If two
                    // projects share a key, the first one is kept.
                    string key = projDef.ProjectId.ToString().ToUpper();
                    if (!this.projectDefinitions.Keys.Contains(key))
                    {
                        this.projectDefinitions.Add(key, projDef);
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new InvalidOperationException("Error on getting project list", ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidOperationException("Error on getting project list", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// to Open the Project
        /// </summary>
        /// <param name="projectId">The project ID</param>
        /// <returns>true or false</returns>
        public bool OpenProject(string projectId)
        {
            bool returnValue = true;
            // projectId must be non-null because ToUpper is called on it. An unknown id is logged
            // and reported as false, not thrown.
            if (!this.projectDefinitions.ContainsKey(projectId.ToUpper()))
            {
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Cannot find project with ID {0}", projectId));
                return false;
            }

            IProjectDefinition projectDefinition = this.projectDefinitions[projectId.ToUpper()];

            try
            {
                // A new manager replaces any earlier one, and each wrapper is rebuilt from it. The
                // RevisionServiceAccess constructor initializes its accessor, and
                // BulkServiceAccess receives this project's UrpHelper. If a later step throws, the
                // fields assigned before it keep their new values.
                this.serviceAccessorManager = this.serverSession.CreateServiceAccessorManager(projectDefinition);
                IUrpHelper urpHelper = this.serviceAccessorManager.UrpHelper;

                IBrowseServiceAccessor browseServiceAccessor = this.serviceAccessorManager.GetServiceAccessor<IBrowseServiceAccessor>();
                this.browserFactory = new BrowserFactory(browseServiceAccessor);

                IRevisionServiceAccessor revisionServiceAccessor = this.serviceAccessorManager.GetServiceAccessor<IRevisionServiceAccessor>();
                this.revisionAccessor = new RevisionServiceAccess(revisionServiceAccessor);

                IEngineeredServiceAccessor engineeredServiceAccessor = this.serviceAccessorManager.GetServiceAccessor<IEngineeredServiceAccessor>();
                this.bulkServiceAccess = new BulkServiceAccess(engineeredServiceAccessor, urpHelper);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Error on opening project", e);
            }

            // This line is reached only when every wrapper was created, so the method returns
            // true, false for an unknown id, or throws.
            return returnValue;
        }

        /// <summary>
        /// to get Chronus Project Name
        /// </summary>
        /// <param name="projectId">The project ID</param>
        /// <returns>returns the project name.</returns>
        public string GetChronusProjectName(string projectId)
        {
            string returnValue = string.Empty;

            // A null projectId throws here; an id that was not loaded by GetProjectList falls
            // through to the empty string.
            if (this.projectDefinitions.ContainsKey(projectId.ToUpper()))
            {
                IProjectDefinition selectedProject = this.projectDefinitions[projectId.ToUpper()];
                if (selectedProject != null)
                {
                    // The name is returned upper-cased; an unknown id or a null definition gives
                    // an empty string instead.
                    returnValue = selectedProject.Name.ToUpper();
                }
            }

            return returnValue;
        }

        #endregion
    }
}
