/*
 * Defines the success/error status values and a serializable validation message made of a type, a
 * title and a body text. The parameterless constructor creates an empty message whose fields are
 * set later.
 */
using System;

namespace RaldaVio.SDK.Validation.Message
{
    [Serializable]
    public enum ValidationStatusType
    {
        /// <summary>
        /// The explicit values fix the numbers used when the enum is serialized as an integer.
        /// </summary>
        ERROR = 0,
        SUCCESS = 1
    }

    [Serializable]
    public class ValidationMessage
    {
        public ValidationMessageType MsgType;
        public string Title;
        public string Message;

        public ValidationMessage()
        {
        }
        
        public ValidationMessage(ValidationMessageType msgType, string title, string message)
        {
            MsgType = msgType;
            Title = title;
            Message = message;
        }
    }
}
