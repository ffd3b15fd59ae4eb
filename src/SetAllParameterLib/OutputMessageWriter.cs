/*
 * Formats progress and error messages for a parameter-setting run and pushes each one, as an
 * UpdateMessageCommand, to a single bound display handler. The shared instance comes from
 * GetInstance. Initialize stores the Chronus and VP project names used by the project start
 * message and zeroes the error counter, BindNotifyEvent attaches the receiver, and
 * AppendOutputMessage is then called once per line. Each message type picks a resource format and
 * the fields that fill it, mixing caller-supplied strings with the stored project names, the
 * current time or the running error count.
 */
using System;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;
using System.Runtime.CompilerServices;
using Welbetor.IA.iPCS.Platform.Infra.Common;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// Take charge of outputting message
    /// </summary>
    class OutputMessageWriter
    {
        #region Member variables

        /// <summary>
        /// OutputMessageWriter instance.
        /// </summary>
        static OutputMessageWriter writer;

        /// <summary>
        /// A flag indicated whether the event has event handler binded.
        /// </summary>
        bool eventHaveBinding = false;

        /// <summary>
        /// Chronus project name. used for displaying setting project start and stop message.
        /// </summary>
        string chronusPJT = string.Empty;

        /// <summary>
        /// VP project name. used for displaying setting project start and stop message.
        /// </summary>
        string vpPJT = string.Empty;

        /// <summary>
        /// The event. Used to notify UI to update message.
        /// </summary>
        private event DisplayUpdateEventHandler notifyUpdate
        {
            // Synchronized accessors lock on this instance, so concurrent add and remove calls on
            // the event run one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                notifyUpdateHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                notifyUpdateHandler -= value;
            }
        }

        /// <summary>
        /// event handler define
        /// </summary>
        private DisplayUpdateEventHandler notifyUpdateHandler;

        /// <summary>
        /// sum of item errors with set result caused error.
        /// </summary>
        uint errorItemCount = 0;

        #endregion Member variables

        #region Contructor

        /// <summary>
        /// This class provide method of adding message to UI.
        /// Console writer should be used by all category of action.
        /// But the unit test should with replaced console writer, the ctor must be private.
        /// </summary>
        private OutputMessageWriter()
        {
        }

        #endregion Contructor

        #region Methods

        /// <summary>
        /// Get instance of OutputMessageWriter.
        /// It is singleton.
        /// </summary>
        /// <returns></returns>
        public static OutputMessageWriter GetInstance()
        {
            // Lazy creation: the first caller creates the instance, and later calls get the same
            // object with its project names, counter and bound handler still in place.
            if (writer == null)
            {
                writer = new OutputMessageWriter();
            }
            return writer;
        }

        /// <summary>
        /// Initialzie this singleton with parameters
        /// </summary>
        /// <param name="chronusProject"></param>
        /// <param name="vpProject"></param>
        public void Initialize(string chronusProject, string vpProject)
        {
            // Call this at the start of a run; because the counter is reset here,
            // SetParameterErrorDeclare reports only errors appended since this call.
            chronusPJT = chronusProject;
            vpPJT = vpProject;
            errorItemCount = 0;
        }

        /// <summary>
        /// Bind notify to treat message output to console window.(Receiver)
        /// </summary>
        /// <param name="handler"></param>
        public bool BindNotifyEvent(DisplayUpdateEventHandler handler)
        {
            // Only the first handler is accepted. Later calls return false and leave the existing
            // handler in place, since nothing here resets the flag.
            if (eventHaveBinding == true)
                return false;

            eventHaveBinding = true;
            // Adds to the delegate field directly rather than going through the event accessors.
            notifyUpdateHandler += handler;

            return eventHaveBinding;
        }

        /// <summary>
        /// append output position(x,y direction) messages with specific source data.
        /// This procedure does not add to console with carriage return. 
        /// It is for position window but not for console window.
        /// </summary>
        /// <param name="messageType">Define the source info type.</param>
        /// <param name="additionalMessageFields">Additional source info.</param>
        /// <returns>Succeed or Not.</returns>
        public bool AppendOutputMessage(OutputMessageType messageType, params string[] additionalMessageFields)
        {
            string format = null;
            string[] messageFields = null;
            string message;

            // Each case reads a fixed number of entries from additionalMessageFields, so callers
            // must pass at least that many: one for the FCS start and complete messages, seven for
            // the three item-error types, four for DuplicateTag and three for CommunicateFcsError.
            // Passing too few raises IndexOutOfRangeException here, outside the try block below.
            switch (messageType)
            {
                case OutputMessageType.SetProjectStart:
                    format = DisplayMessage.Format_Set_Project_Start;
                    // Uses the names stored by Initialize rather than caller arguments; before
                    // Initialize has run they are empty strings.
                    messageFields = new string[] { this.chronusPJT, this.vpPJT, Misc.GetTimeString() };
                    break;

                case OutputMessageType.SetFcsStart:
                    format = DisplayMessage.Format_Set_FCS_Start;
                    // The FCS name is the first caller field, and the writer appends the time
                    // itself.
                    messageFields = new string[] { additionalMessageFields[0], Misc.GetTimeString() };
                    break;

                case OutputMessageType.SetFcsComplete:
                    format = DisplayMessage.Format_Set_FCS_Complete;
                    messageFields = new string[] { additionalMessageFields[0], Misc.GetTimeString() };
                    break;

                case OutputMessageType.SetProjectComplete:
                    format = DisplayMessage.Format_Set_Project_Complete;
                    messageFields = new string[] { Misc.GetTimeString() };
                    break;

                case OutputMessageType.SetParameterCountDeclare:
                    format = DisplayMessage.Format_Set_Count_Declare;
                    messageFields = new string[] { additionalMessageFields[0] };
                    break;

                case OutputMessageType.SetItemError:
                    format = DisplayMessage.Format_Set_Item_Error;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1], additionalMessageFields[2], additionalMessageFields[3]
                                                            , additionalMessageFields[4], additionalMessageFields[5], additionalMessageFields[6]};
                    // Counted as an error. Example: two SetItemError calls and one FcsIsNotWorking
                    // after Initialize make SetParameterErrorDeclare print 3.
                    errorItemCount++;
                    break;

                    case OutputMessageType.SetItemErrorOnData:
                    format = DisplayMessage.Format_Set_Item_Error_Data;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1], additionalMessageFields[2], additionalMessageFields[3]
                                                            , additionalMessageFields[4], additionalMessageFields[5], additionalMessageFields[6]};
                    errorItemCount++;
                    break;

                    case OutputMessageType.SetItemErrorOnDataType:
                    format = DisplayMessage.Format_Set_Item_Error_DataType;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1], additionalMessageFields[2], additionalMessageFields[3]
                                                            , additionalMessageFields[4], additionalMessageFields[5], additionalMessageFields[6]};
                    errorItemCount++;
                    break;

                case OutputMessageType.CommunicateFcsError:
                    format = DisplayMessage.Format_Communicate_FCS_Error;
                    // Reads three caller fields and counts as one error.
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1], additionalMessageFields[2] };
                    errorItemCount++;
                    break;

                // Ends an FCS but does not itself add to errorItemCount.
                case OutputMessageType.SetFcsExceptionalComplete:
                    format = DisplayMessage.Format_Set_FCS_Complete_Error;
                    messageFields = new string[] { additionalMessageFields[0], Misc.GetTimeString() };
                    break;

                case OutputMessageType.DuplicateTagTitle:
                    format = DisplayMessage.Format_Duplicate_Tag_Title;
                    // Title and end lines take no caller fields; a one-element array holding an
                    // empty string is supplied, so a format that refers to {0} still formats.
                    messageFields = new string[] { "" };
                    break;

                case OutputMessageType.DuplicateTag:
                    format = DisplayMessage.Format_Duplicate_Tag;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1], additionalMessageFields[2], additionalMessageFields[3] };
                    break;

                case OutputMessageType.WorkStatusAPMTitle:
                    format = DisplayMessage.Format_Work_APM_Title;
                    messageFields = new string[] { "" };
                    break;

                case OutputMessageType.WorkStatusAPM:
                    format = DisplayMessage.Foramt_Work_APM;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1] };
                    break;

                case OutputMessageType.WorkStatusAPMEnd:
                    format = DisplayMessage.Format_Work_APM_End;
                    messageFields = new string[] { "" };
                    break;

                case OutputMessageType.ReadTpItemError:
                    format = DisplayMessage.Format_Read_TP_Error;
                    messageFields = new string[] { additionalMessageFields[0] };
                    errorItemCount++;
                    break;

                case OutputMessageType.SetParameterErrorDeclare:
                    format = DisplayMessage.Format_Set_Error_Declare;
                    // Reports the counter as it stands at this call, so only errors appended
                    // before it are included.
                    messageFields = new string[] { errorItemCount.ToString() };
                    break;

                case OutputMessageType.FcsIsNotWorking:
                    format = DisplayMessage.Format_FCS_Working_Error;
                    messageFields = new string[] { additionalMessageFields[0] };
                    errorItemCount++;
                    break;

                case OutputMessageType.SetProjectStop:
                    format = DisplayMessage.Format_Set_Project_Stop;
                    messageFields = new string[] { Misc.GetTimeString() };
                    break;

                case OutputMessageType.InitSettingError:
                    format = DisplayMessage.Format_Init_Setting_Error;
                    messageFields = new string[] { "" };
                    errorItemCount++;
                    break;

                case OutputMessageType.FDAPutLogError:
                    format = DisplayMessage.Format_FDA_Put_Log_Error;
                    messageFields = new string[] { "" };
                    errorItemCount++;
                    break;

                // Both permission messages take two caller fields and, like the other failure
                // messages, add one to errorItemCount.
                case OutputMessageType.NoPermissionFcs:
                    format = DisplayMessage.Format_No_Permission_FCS;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1] };
                    errorItemCount++;
                    break;

                case OutputMessageType.NoFDAPermisionFcs:
                    format = DisplayMessage.Format_No_FDA_Permission_FCS;
                    messageFields = new string[] { additionalMessageFields[0], additionalMessageFields[1] };
                    errorItemCount++;
                    break;

                case OutputMessageType.CanceledByADCommunication:
                    format = DisplayMessage.Format_Canceled_Communication_AD;
                    messageFields = new string[] { additionalMessageFields[0] };
                    errorItemCount++;
                    break;

                case OutputMessageType.CanceledByFCSCommunication:
                    format = DisplayMessage.Format_Canceled_Comunication_FCS_Error;
                    messageFields = new string[] { additionalMessageFields[0] };
                    errorItemCount++;
                    break;

                case OutputMessageType.SetLabelFailed:
                    format = DisplayMessage.Format_Failed_Set_Label;
                    messageFields = new string[] { additionalMessageFields[0] };
                    errorItemCount++;
                    break;

                // Separator and any unlisted type produce an empty message, which is still sent to
                // the handler, and the method returns true.
                case OutputMessageType.Separator:
                default:
                    format = string.Empty;
                    messageFields = new string[] { "" };
                    break;
            }

            // Every case assigns both values, so this test fails only when a resource format comes
            // back null.
            if ((format != null) && (messageFields != null))
            {
                // Format a message with elements of an object array.
                message = string.Empty;
                try
                {
                    // The string[] is passed as the params object[] argument, so its elements fill
                    // {0}, {1} and so on. A format that refers to more indices than there are
                    // fields throws FormatException, which is logged and returned as false with
                    // nothing sent.
                    message = string.Format(format, messageFields);
                }
                catch (Exception ex)
                {
                    Logger.SetExceptionLog(LogType.Error, Misc.BKE_PRGID_LIB_PARAMETERALLSET, 
                                            this.GetType().FullName, ex);
                    return false;
                }

                // The handler is invoked directly, so BindNotifyEvent must have been called before
                // the first message; the sender passed is this writer.
                this.notifyUpdateHandler(this, new UpdateMessageCommand(message));
                
                return true;
            }
            return false;
        }

        #endregion Methods

    }
}
