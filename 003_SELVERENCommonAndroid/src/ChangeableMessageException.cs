/*
 * An exception whose Message can be replaced after construction through SetMessage. With the
 * parameterless constructor, Message stays null until SetMessage is called.
 */
using System;

namespace SELVEREN.Common.Android
{
    public class ChangeableMessageException : Exception
    {
        private string _message;

        public ChangeableMessageException()
        {

        }

        public ChangeableMessageException(string message) : base(message)
        {
            _message = message;
        }

        public ChangeableMessageException(string message, Exception innerException) : base(message, innerException)
        {
            _message = message;
        }

        public override string Message => _message;
        public void SetMessage(string message) => _message = message;
    }
}
