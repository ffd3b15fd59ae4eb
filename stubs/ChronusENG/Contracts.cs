// Stand-in for the engineering (AD) server client library Welbetor.IA.iPCS.ChronusENG.Services:
// the types and members that SetAllParameter calls. Their server-side behaviour is in Server.cs.
using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.ChronusENG.Services;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.AccessControl;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Application;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Relation;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.System;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.System.Enums;
using Welbetor.IA.iPCS.ChronusENG.Services.ChangeSet;
using Welbetor.IA.iPCS.ChronusENG.Services.Engineered.TuningParameter;
using Welbetor.IA.iPCS.ChronusENG.Services.Project.Explore;
using Welbetor.IA.iPCS.ChronusENG.Services.Revision.Label;

namespace Welbetor.IA.iPCS.ChronusENG
{
    public class GuidBase
    {
        public GuidBase(Guid value)
        {
            this.Value = value;
        }

        public Guid Value { get; private set; }

        public override string ToString()
        {
            return this.Value.ToString();
        }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services
{
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message) { }
    }

    public class SecurityAccessDeniedException : CommunicationException
    {
        public SecurityAccessDeniedException(string message) : base(message) { }
    }

    public class TimeoutException : CommunicationException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public enum SessionType
    {
        Multi
    }

    public interface ISessionManager
    {
        IServerSession CreateSession(SessionType sessionType);
    }

    public interface IServerSession
    {
        IProjectExploreServiceAccessor CreateProjectExploreServiceAccessor();
        IServiceAccessorManager CreateServiceAccessorManager(IProjectDefinition project);
    }

    public interface IServiceAccessorManager
    {
        IUrpHelper UrpHelper { get; }
        T GetServiceAccessor<T>() where T : class;
    }

    public interface IUrpHelper
    {
    }

    /// <summary>
    /// Reference of a file of the project on the server; two Urps of one path are equal.
    /// </summary>
    public class Urp
    {
        public Urp(string relativePath)
        {
            this.RelativePath = relativePath;
        }

        public string RelativePath { get; private set; }

        public override bool Equals(object obj)
        {
            Urp other = obj as Urp;
            return other != null && string.Equals(this.RelativePath, other.RelativePath, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return this.RelativePath.ToUpperInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return this.RelativePath;
        }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Urp_
{
    public interface IUrpCreator
    {
        Urp CreateUrp(string relativePath);
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Project.Explore
{
    public interface IProjectExploreServiceAccessor
    {
        IProjectList GetProjectList();
    }

    public interface IProjectList
    {
        IEnumerable<IProjectDefinition> Projects { get; }
    }

    public interface IProjectDefinition
    {
        string ProjectId { get; }
        string Name { get; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse
{
    public interface IBrowseServiceAccessor
    {
        ISystemBrowseService System { get; }
        IRelationBrowseService Relation { get; }
        IApplicationBrowseService Application { get; }
        IAccessControlService AccessControl { get; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.System.Enums
{
    public enum StationSupportedEditors
    {
        None
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.System
{
    public class StationName
    {
        public StationName(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public class ProjectName
    {
        public ProjectName(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public class DrawingModuleName
    {
        public DrawingModuleName(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public interface ISystemBrowseService
    {
        T GetProjectGroup<T>() where T : class;
    }

    public interface IVPProjectGroupBrowser
    {
        IEnumerable<ISystemProjectInfo> GetProjects();
        IVPProjectBrowser GetProjectBrowser(string projectId);
    }

    public interface ISystemProjectInfo
    {
        string Id { get; }
        ProjectName Name { get; }
    }

    public interface IVPProjectBrowser
    {
        string SysPjtID { get; }
        T GetStationGroup<T>() where T : class;
    }

    public interface IFCSGroupBrowser
    {
        IEnumerable<IStationInfo> GetStations();
        IFCSBrowser GetStationBrowser(StationName stationName);
    }

    public interface IStationInfo
    {
        StationName Name { get; }
        string StationType { get; }
        string StationTypeInVP { get; }
        StationSupportedEditors SupportedEditor { get; }
    }

    public interface IFCSBrowser
    {
        IEnumerable<IFCSDrawingInfo> GetDrawings();
    }

    public interface IFCSDrawingInfo
    {
        string Name { get; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.AccessControl
{
    public interface IAccessControlService
    {
        INodeSecurity GetAccessRight(string sysPjtId, StationName stationName);
    }

    public interface INodeSecurity
    {
        bool HasWriteRight { get; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.Relation
{
    public interface IRelationBrowseService
    {
        IEnumerable<ApplicationModuleId> GetBoundModule(string sysPjtId, StationName stationName, DrawingModuleName drawingName);
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Browse.Application
{
    public struct ApplicationModuleId
    {
        private readonly string id;

        public ApplicationModuleId(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return this.id;
        }
    }

    public class ModuleName
    {
        public ModuleName(string fullName)
        {
            this.FullName = fullName;
        }

        public string FullName { get; private set; }

        public override string ToString()
        {
            return this.FullName;
        }
    }

    public class ModuleMeta
    {
        public ModuleMeta(ApplicationModuleId id)
        {
            this.Id = id;
        }

        public ApplicationModuleId Id { get; private set; }
    }

    public interface IApplicationBrowseService
    {
        IDictionary<ApplicationModuleId, IApplicationModuleNode> GetModuleNodes(IEnumerable<ApplicationModuleId> moduleIds);
        IApplicationModuleNode GetModuleNode(ApplicationModuleId moduleId);
    }

    public interface IApplicationModuleNode
    {
        ModuleName ModuleName { get; }
    }

    public interface IApplicationModuleUrpSet
    {
        Urp AlarmAttribute { get; }
        Urp LogicTyp { get; }
        Urp TuningParameter { get; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Engineered
{
    public interface IEngineeredServiceAccessor
    {
        ITuningParameterStocker GetLatestTuningParameterStocker(IList<Urp> urps);
    }

    public interface IEngineeredContainerFactory
    {
        ITuningParameterContainer CreateTuningParameterContainerInstance();
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Engineered.TuningParameter
{
    public interface ITuningParameterStocker
    {
    }

    public interface ITuningParameterContainer
    {
        void SetEngineeredDataStocker(ITuningParameterStocker stocker, bool replace);
        ITuningParameterCollection GetTuningParameterViewCollection(IEnumerable<Urp> urps);
    }

    public interface ITuningParameterCollection : IEnumerable<TuningParameterRow>
    {
    }

    public interface ITuningParameterRow
    {
        ICell this[int index] { get; }
        int GetColumnCount();
    }

    public interface ICell
    {
        string ColumnName { get; }
        object Value { get; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Revision
{
    public static class FilePropertyHelper
    {
        public const string GenerationStatus = "GenerationStatus";
        public const string Master = "Master";
        public const string Work = "Work";
    }

    public interface IRevisionServiceAccessor
    {
        void Initialize();
        LabelId CreateLabel(ChangeableLabelInfo labelInfo);
        void SyncWorkingCopyWithRepository(IList<Urp> urps, SyncWorkingCopyWithRepositoryArgs args);
        IDictionary<Urp, string> GetPropertyFromRepository(IList<Urp> urps, string propertyName);
    }

    public class PropertyHandler
    {
        public PropertyHandler(IRevisionServiceAccessor revisionServiceAccessor)
        {
        }
    }

    public class SyncWorkingCopyWithRepositoryArgs
    {
        public SyncWorkingCopyWithRepositoryArgs(bool recursive, ConflictResolutionOption conflictResolution)
        {
        }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.Revision.Label
{
    public class LabelId : GuidBase
    {
        public LabelId(Guid value) : base(value) { }
    }

    public class ChangeableLabelInfo
    {
        public ChangeableLabelInfo(string name, string comment)
        {
            this.Name = name;
            this.Comment = comment;
        }

        public string Name { get; private set; }
        public string Comment { get; private set; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.Services.ChangeSet
{
    public enum ConflictResolutionOption
    {
        ReplaceByRepository
    }
}
