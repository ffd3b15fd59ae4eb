using System;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    #region FcsModel
    /// <summary>
    /// FCS model
    /// </summary>
    public struct FcsModel {
        /// <summary>
        /// Null in a default FcsModel.
        /// </summary>
        public string  FcsName;
        /// <summary>
        /// Defaults to false, so an FcsModel whose flag is never set reads as having no authority.
        /// </summary>
        public bool    HasAuthority;
    }
    #endregion

    #region TuningParameterData
    /// <summary>
    /// Tuning parameter data structure
    /// </summary>
    public struct TuningParameterData {
        /// <summary>
        /// This is a struct, so assigning or passing it copies all nine fields. A default instance
        /// has null strings and zero numbers.
        /// </summary>
        public string apmPath;                 // path to APM
        public string tagName;                 // tag name
        public string instType;                // Instrumentation Type
        public string dataItemName;            // TP item name
        /// <summary>
        /// Kept as text whatever dataType says, so the caller converts it.
        /// </summary>
        public string dataValue;               // Parameter Value
        /// <summary>
        /// A byte holds only 0 to 255.
        /// </summary>
        public byte   dataType;                // Parameter value type (analog, digital)
        /// <summary>
        /// A byte, so a size above 255 cannot be stored. Zero is the default when unset.
        /// </summary>
        public byte   dataSize;                // Data size (sizeof)
        /// <summary>
        /// Zero when never assigned, so zero cannot be told apart from unset.
        /// </summary>
        public int    usage;                   // Parameter usage 
        public string rangeType;               // Range
    }
    #endregion

    /// <summary>
    /// Process result of setting parameters.
    /// </summary>
    public enum SettingErrorType {
        /// <summary>
        /// Setting succeeded
        /// </summary>
        Succeed,

        /// <summary>
        /// Communication error with VLnet
        /// </summary>
        CommunicationError,
        
        /// <summary>
        /// Setting parameters failed without communication error
        /// </summary>
        SettingFail
    }

    /// <summary>
    /// Process result of ADMgtService.TPWApmRead.
    /// </summary>
    public enum ConnectionErrorType {
        /// <summary>
        /// Setting process succeeded
        /// </summary>
        Succeed,

        /// <summary>
        /// Failed if server address input is wrong.
        /// </summary>
        InvaidServerAddress,

        /// <summary>
        /// Situation you can't communicate with AM nor DBsvr. 
        /// This case happen when User doesn't on any group in AMgmt.
        /// </summary>
        NoPermission,

        /// <summary>
        /// Server process is busy.
        /// This case happen when handling same name avoiding processfunction.
        /// </summary>
        ServerBusy
    }

    /// <summary>
    /// Processing status
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Wait for start processing
        /// </summary>
        WaitStart = 0,

        /// <summary>
        /// Processing
        /// </summary>
        Running,

        /// <summary>
        /// Waiting that cancels processing.
        /// </summary>
        WaitCancel,

        /// <summary>
        /// Canceled
        /// </summary>
        Cancelled,

        /// <summary>
        /// Processing was completed.
        /// </summary>
        Finish,

        /// <summary>
        /// It is choosing destination FCS.
        /// </summary>
        WaitSelectFcs
    }
}
