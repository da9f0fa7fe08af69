/*
 * Defines a serializable exception type for OAuth failures, with constructors for no message, a
 * message, or a message plus an inner exception.
 */
using System;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Exception
{
    [Serializable]
    public class OAuthException : System.Exception
    {
        public OAuthException()
        {
        }

        public OAuthException(string message) : base(message)
        {
        }

        public OAuthException(string message, System.Exception exception) : base(message, exception)
        {
        }
    }
}
