/*
 * Event-argument types that carry one status, progress value or text fragment each; a receiver
 * tells them apart by their concrete type.
 */
using System;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// Deriving from EventArgs lets each command be passed as the argument of a standard .NET event
    /// handler.
    /// </summary>
    public class BaseCommand : EventArgs
    {
    }

    public class UpdateStatusCommand : BaseCommand
    {
        private Status status;

        public Status Status
        {
            get { return status; }
        }

        public UpdateStatusCommand(Status status)
        {
            this.status = status;
        }
    }

    public class UpdateProgressCommand : BaseCommand
    {
        private int progress;

        public int Progress
        {
            get { return progress; }
        }

        /// <summary>
        /// The value is stored exactly as given; no range is enforced here.
        /// </summary>
        public UpdateProgressCommand(int progress)
        {
            this.progress = progress;
        }
    }

    public class UpdateMessageCommand : BaseCommand
    {
        private string appendMessage;

        /// <summary>
        /// append message
        /// </summary>
        public string AppendMessage
        {
            get { return appendMessage; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="message">
        /// append message
        /// </param>
        public UpdateMessageCommand(string message)
        {
            appendMessage = message;
        }
    }

    /// <summary>
    /// Carries no data; the type alone is the signal.
    /// </summary>
    public class ShownMessageBoxCommand : BaseCommand
    {}
}
