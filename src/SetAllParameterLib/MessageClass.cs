/*
 * Declares the kinds of output message a setting run can emit: project and station start and
 * completion, per-item errors, duplicate tags, work status listings, permission and communication
 * cancellations, and a separator.
 */
using System.Resources;
using System.Security.Principal;

using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    #region Output message
    /// <summary>
    /// Output message types
    /// </summary>
    enum OutputMessageType
    {
        /// <summary>
        /// None is 0 and the other members follow in declaration order, so inserting a member
        /// renumbers every later one.
        /// </summary>
        None = 0,

        // project
        SetProjectStart,
        SetFcsStart,
        SetFcsComplete,
        SetProjectComplete,

        SetParameterCountDeclare,
        SetItemError,
        SetItemErrorOnDataType,
        SetItemErrorOnData,
        CommunicateFcsError,

        SetFcsExceptionalComplete,

        DuplicateTagTitle,
        DuplicateTag,
        
        WorkStatusAPMTitle,
        WorkStatusAPM,
        WorkStatusAPMEnd,

        ReadTpItemError,
        SetParameterErrorDeclare,
        FcsIsNotWorking,
        SetProjectStop,

        InitSettingError,

        FDAPutLogError,
        NoPermissionFcs,
        NoFDAPermisionFcs,
        CanceledByADCommunication,
        CanceledByFCSCommunication,
        SetLabelFailed,


        // Spacer
        Separator
    }
    #endregion
}
