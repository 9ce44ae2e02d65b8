/*
 * Exception that pairs a message with an optional nullable integer code.
 */
using System;

namespace DorsaTia.Service.CustomException
{
    public class RestCommunicationException : Exception
    {
        public RestCommunicationException()
        {
        }

        public RestCommunicationException(string message) : base(message)
        {
        }

        public RestCommunicationException(string message, int? code) : base(message)
        {
            this.Code = code;
        }

        public RestCommunicationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Set only by the message-and-code constructor, so it is null after any other constructor
        /// and cannot change after construction.
        /// </summary>
        public int? Code { get; private set; }
    }
}
