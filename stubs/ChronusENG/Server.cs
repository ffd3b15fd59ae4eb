// Stand-in for the engineering (AD) server client library Welbetor.IA.iPCS.ChronusENG.Services:
// a session on the server's database, the XML file that the environment variable
// CHRONUS_ENG_SERVER_DB names. Every answer is read from that file; labels are written into it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.AccessControl;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Application;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Relation;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.System;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.System.Enums;
using Welbetor.IA.iPCS.ChronusENG.Services.Engineered;
using Welbetor.IA.iPCS.ChronusENG.Services.Engineered.TuningParameter;
using Welbetor.IA.iPCS.ChronusENG.Services.Project.Explore;
using Welbetor.IA.iPCS.ChronusENG.Services.Revision;
using Welbetor.IA.iPCS.ChronusENG.Services.Revision.Label;
using Welbetor.IA.iPCS.ChronusENG.Services.Urp_;

namespace Welbetor.IA.iPCS.ChronusENG.Services
{
    public class ServiceSessionConfiguration
    {
        public ServiceSessionConfiguration(string serverName, uint port)
        {
            this.ServerName = serverName;
            this.Port = port;
        }

        internal string ServerName { get; private set; }
        internal uint Port { get; private set; }
    }

    public class SessionManager : ISessionManager
    {
        public const string DatabaseVariable = "CHRONUS_ENG_SERVER_DB";

        private readonly ServiceSessionConfiguration configuration;
        private readonly string workingFolder;

        public SessionManager(ServiceSessionConfiguration configuration, string workingFolder)
        {
            this.configuration = configuration;
            this.workingFolder = workingFolder;
        }

        /// <summary>
        /// The server answers only at the address and port that its database names.
        /// </summary>
        public IServerSession CreateSession(SessionType sessionType)
        {
            string databasePath = Environment.GetEnvironmentVariable(DatabaseVariable);
            XDocument database = XDocument.Load(databasePath);
            if ((string)database.Root.Attribute("address") != this.configuration.ServerName
                || (uint)database.Root.Attribute("port") != this.configuration.Port)
            {
                throw new CommunicationException(string.Format("No server answers at {0}:{1}", this.configuration.ServerName, this.configuration.Port));
            }
            return new ServerSession(databasePath, database, this.workingFolder);
        }
    }

    internal class ServerSession : IServerSession, IProjectExploreServiceAccessor, IProjectList, IDisposable
    {
        private readonly string databasePath;
        private readonly XDocument database;
        private bool ended;

        internal ServerSession(string databasePath, XDocument database, string workingFolder)
        {
            this.databasePath = databasePath;
            this.database = database;
            this.WorkingFolder = workingFolder;
        }

        internal string WorkingFolder { get; private set; }

        public IEnumerable<IProjectDefinition> Projects
        {
            get { return this.database.Root.Elements("Project").Select(p => new ProjectDefinition(p)).ToList(); }
        }

        public IProjectExploreServiceAccessor CreateProjectExploreServiceAccessor()
        {
            this.CheckSession();
            return this;
        }

        public IProjectList GetProjectList()
        {
            this.CheckSession();
            return this;
        }

        public IServiceAccessorManager CreateServiceAccessorManager(IProjectDefinition project)
        {
            this.CheckSession();
            return new ProjectServices(this, ((ProjectDefinition)project).Element);
        }

        public void Dispose()
        {
            this.ended = true;
        }

        internal void CheckSession()
        {
            if (this.ended)
            {
                throw new CommunicationException("The session has ended");
            }
        }

        internal void Save()
        {
            this.database.Save(this.databasePath);
        }
    }

    internal class ProjectDefinition : IProjectDefinition
    {
        internal ProjectDefinition(XElement element)
        {
            this.Element = element;
        }

        internal XElement Element { get; private set; }

        public string ProjectId
        {
            get { return (string)this.Element.Attribute("id"); }
        }

        public string Name
        {
            get { return (string)this.Element.Attribute("name"); }
        }
    }

    /// <summary>
    /// The services of one Chronus project: browse, revision, engineered data and Urps.
    /// </summary>
    internal class ProjectServices : IServiceAccessorManager, IUrpHelper, IUrpCreator, IBrowseServiceAccessor, ISystemBrowseService,
        IVPProjectGroupBrowser, IRelationBrowseService, IApplicationBrowseService, IAccessControlService, IRevisionServiceAccessor,
        IEngineeredServiceAccessor
    {
        private readonly ServerSession session;
        private readonly XElement project;

        internal ProjectServices(ServerSession session, XElement project)
        {
            this.session = session;
            this.project = project;
        }

        public IUrpHelper UrpHelper
        {
            get { return this; }
        }

        public ISystemBrowseService System
        {
            get { return this; }
        }

        public IRelationBrowseService Relation
        {
            get { return this; }
        }

        public IApplicationBrowseService Application
        {
            get { return this; }
        }

        public IAccessControlService AccessControl
        {
            get { return this; }
        }

        public T GetServiceAccessor<T>() where T : class
        {
            return this as T;
        }

        public T GetProjectGroup<T>() where T : class
        {
            return this as T;
        }

        public Urp CreateUrp(string relativePath)
        {
            return new Urp(relativePath);
        }

        public IEnumerable<ISystemProjectInfo> GetProjects()
        {
            this.session.CheckSession();
            return this.project.Elements("VPProject").Select(v => new VPProject(this.session, v)).ToList();
        }

        public IVPProjectBrowser GetProjectBrowser(string projectId)
        {
            return new VPProject(this.session, this.VPProjectElement(projectId));
        }

        public INodeSecurity GetAccessRight(string sysPjtId, StationName stationName)
        {
            return new StationInfo(this.StationElement(sysPjtId, stationName));
        }

        public IEnumerable<ApplicationModuleId> GetBoundModule(string sysPjtId, StationName stationName, DrawingModuleName drawingName)
        {
            XElement drawing = this.StationElement(sysPjtId, stationName).Elements("Drawing").Single(d => (string)d.Attribute("name") == drawingName.Name);
            return ((string)drawing.Attribute("modules")).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new ApplicationModuleId(id)).ToList();
        }

        public IDictionary<ApplicationModuleId, IApplicationModuleNode> GetModuleNodes(IEnumerable<ApplicationModuleId> moduleIds)
        {
            return moduleIds.ToDictionary(id => id, id => this.GetModuleNode(id));
        }

        public IApplicationModuleNode GetModuleNode(ApplicationModuleId moduleId)
        {
            this.session.CheckSession();
            return new ApplicationModuleNode(this.project.Elements("Module").Single(m => (string)m.Attribute("id") == moduleId.ToString()));
        }

        public void Initialize()
        {
            this.session.CheckSession();
        }

        public LabelId CreateLabel(ChangeableLabelInfo labelInfo)
        {
            this.session.CheckSession();
            LabelId labelId = new LabelId(Guid.NewGuid());
            this.project.Add(new XElement("Label", new XAttribute("id", labelId), new XAttribute("name", labelInfo.Name), new XAttribute("comment", labelInfo.Comment ?? string.Empty)));
            this.session.Save();
            return labelId;
        }

        /// <summary>
        /// Writes each file from the server into the working folder, replacing the local copy.
        /// </summary>
        public void SyncWorkingCopyWithRepository(IList<Urp> urps, SyncWorkingCopyWithRepositoryArgs args)
        {
            foreach (Urp urp in urps)
            {
                string localPath = Path.Combine(this.session.WorkingFolder, urp.RelativePath.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllText(localPath, string.Concat(this.FileElement(urp).Nodes().Select(node => node is XText ? ((XText)node).Value : node.ToString())));
            }
        }

        public IDictionary<Urp, string> GetPropertyFromRepository(IList<Urp> urps, string propertyName)
        {
            return urps.Distinct().ToDictionary(urp => urp, urp => (string)this.FileElement(urp).Attribute(propertyName));
        }

        public ITuningParameterStocker GetLatestTuningParameterStocker(IList<Urp> urps)
        {
            TuningParameterStocker stocker = new TuningParameterStocker();
            foreach (Urp urp in urps.Distinct())
            {
                XElement file = this.FileElement(urp);
                if ((string)file.Attribute("role") == "TuningParameter")
                {
                    stocker.Rows[urp] = file.Descendants("Row").Select(row => new TuningParameterRow(row)).ToList();
                }
            }
            return stocker;
        }

        private XElement VPProjectElement(string projectId)
        {
            this.session.CheckSession();
            return this.project.Elements("VPProject").Single(v => (string)v.Attribute("id") == projectId);
        }

        private XElement StationElement(string sysPjtId, StationName stationName)
        {
            return this.VPProjectElement(sysPjtId).Elements("Station").Single(s => (string)s.Attribute("name") == stationName.Name);
        }

        private XElement FileElement(Urp urp)
        {
            this.session.CheckSession();
            return this.project.Elements("Module").Elements("File").Single(f => urp.Equals(new Urp((string)f.Attribute("path"))));
        }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.System
{
    internal class VPProject : ISystemProjectInfo, IVPProjectBrowser, IFCSGroupBrowser
    {
        private readonly ServerSession session;
        private readonly XElement element;

        internal VPProject(ServerSession session, XElement element)
        {
            this.session = session;
            this.element = element;
        }

        public string Id
        {
            get { return (string)this.element.Attribute("id"); }
        }

        public string SysPjtID
        {
            get { return this.Id; }
        }

        public ProjectName Name
        {
            get { return new ProjectName((string)this.element.Attribute("name")); }
        }

        public T GetStationGroup<T>() where T : class
        {
            return this as T;
        }

        public IEnumerable<IStationInfo> GetStations()
        {
            this.session.CheckSession();
            return this.element.Elements("Station").Select(s => new StationInfo(s)).ToList();
        }

        public IFCSBrowser GetStationBrowser(StationName stationName)
        {
            this.session.CheckSession();
            return new StationInfo(this.element.Elements("Station").Single(s => (string)s.Attribute("name") == stationName.Name));
        }
    }

    internal class StationInfo : IStationInfo, IFCSBrowser, INodeSecurity
    {
        private readonly XElement element;

        internal StationInfo(XElement element)
        {
            this.element = element;
        }

        public StationName Name
        {
            get { return new StationName((string)this.element.Attribute("name")); }
        }

        public string StationType
        {
            get { return (string)this.element.Attribute("type"); }
        }

        public string StationTypeInVP
        {
            get { return (string)this.element.Attribute("typeInVP"); }
        }

        public StationSupportedEditors SupportedEditor
        {
            get { return (StationSupportedEditors)Enum.Parse(typeof(StationSupportedEditors), (string)this.element.Attribute("editor") ?? "None"); }
        }

        public bool HasWriteRight
        {
            get { return (bool)this.element.Attribute("writeRight"); }
        }

        public IEnumerable<IFCSDrawingInfo> GetDrawings()
        {
            return this.element.Elements("Drawing").Select(d => new DrawingInfo((string)d.Attribute("name"))).ToList();
        }
    }

    internal class DrawingInfo : IFCSDrawingInfo
    {
        internal DrawingInfo(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.Application
{
    public class ApplicationModuleNode : IApplicationModuleNode, IApplicationModuleUrpSet
    {
        private readonly XElement element;

        internal ApplicationModuleNode(XElement element)
        {
            this.element = element;
        }

        public ModuleName ModuleName
        {
            get { return new ModuleName((string)this.element.Attribute("name")); }
        }

        public ModuleMeta Meta
        {
            get { return new ModuleMeta(new ApplicationModuleId((string)this.element.Attribute("id"))); }
        }

        public IApplicationModuleUrpSet RelatedUrpSet
        {
            get { return this; }
        }

        public Urp AlarmAttribute
        {
            get { return this.FileUrp("AlarmAttribute"); }
        }

        public Urp LogicTyp
        {
            get { return this.FileUrp("LogicTyp"); }
        }

        public Urp TuningParameter
        {
            get { return this.FileUrp("TuningParameter"); }
        }

        private Urp FileUrp(string role)
        {
            XElement file = this.element.Elements("File").FirstOrDefault(f => (string)f.Attribute("role") == role);
            return file == null ? null : new Urp((string)file.Attribute("path"));
        }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Engineered
{
    public class EngineeredContainerFactory : IEngineeredContainerFactory
    {
        public EngineeredContainerFactory(IUrpHelper urpHelper)
        {
        }

        public ITuningParameterContainer CreateTuningParameterContainerInstance()
        {
            return new TuningParameterContainer();
        }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Engineered.TuningParameter
{
    internal class TuningParameterStocker : ITuningParameterStocker
    {
        internal readonly Dictionary<Urp, List<TuningParameterRow>> Rows = new Dictionary<Urp, List<TuningParameterRow>>();
    }

    internal class TuningParameterContainer : ITuningParameterContainer
    {
        private TuningParameterStocker stocker = new TuningParameterStocker();

        public void SetEngineeredDataStocker(ITuningParameterStocker stocker, bool replace)
        {
            this.stocker = (TuningParameterStocker)stocker;
        }

        /// <summary>
        /// The rows of the tuning parameter files among the given Urps.
        /// </summary>
        public ITuningParameterCollection GetTuningParameterViewCollection(IEnumerable<Urp> urps)
        {
            TuningParameterCollection collection = new TuningParameterCollection();
            List<TuningParameterRow> rows;
            foreach (Urp urp in urps.Distinct())
            {
                if (this.stocker.Rows.TryGetValue(urp, out rows))
                {
                    collection.AddRange(rows);
                }
            }
            return collection;
        }
    }

    internal class TuningParameterCollection : List<TuningParameterRow>, ITuningParameterCollection
    {
    }

    public class TuningParameterRow : ITuningParameterRow
    {
        private readonly List<XAttribute> cells;

        internal TuningParameterRow(XElement row)
        {
            this.cells = row.Attributes().ToList();
        }

        public ICell this[int index]
        {
            get { return new Cell(this.cells[index]); }
        }

        public int GetColumnCount()
        {
            return this.cells.Count;
        }

        private class Cell : ICell
        {
            private readonly XAttribute attribute;

            internal Cell(XAttribute attribute)
            {
                this.attribute = attribute;
            }

            public string ColumnName
            {
                get { return this.attribute.Name.LocalName; }
            }

            public object Value
            {
                get { return this.attribute.Value; }
            }
        }
    }
}
