/*
 * Derives an OAuth exception for failed responses whose message text includes the HTTP status
 * code.
 */
using System;
using System.Net;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Exception
{
    [Serializable]
    public class OAuthResponseException : OAuthException
    {
        public OAuthResponseException()
        {
        }

        /// <summary>
        /// The status code is only formatted into the message, not stored; "denied" with
        /// Unauthorized gives "error : denied status code=Unauthorized ".
        /// </summary>
        public OAuthResponseException(string message, HttpStatusCode httpStatusCode) :
            base($"error : {message} status code={httpStatusCode} ")
        {
        }

        public OAuthResponseException(string message, System.Exception exception) : base(message, exception)
        {
        }
    }
}
