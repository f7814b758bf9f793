using System;

namespace RaldaVio.SDK.EditorSDK.Validation
{
    [Serializable]
    [Flags]
    public enum ValidationMessageType
    {
        ERROR = 2,
        EXCEPTION = 4,
        INFO = 8
    }
    
    [Serializable]
    public enum ValidationStatusType
    {
        ERROR = 0,
        SUCCESS = 1
    }

    [Serializable]
    public class ValidationMessage
    {
        public ValidationMessageType MsgType;
        public string Title;
        public string Message;
        
        public ValidationMessage(ValidationMessageType msgType, string title, string message)
        {
            MsgType = msgType;
            Title = title;
            Message = message;
        }
    }
}
