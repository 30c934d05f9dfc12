using System;

namespace App.Caching {
    /// <summary>The base class of the client API exception.</summary>
    public class ResourceException : System.Exception
    {
        /// <summary>
        /// Only a message is kept; no inner exception is passed to the base.
        /// </summary>
        public ResourceException (string msg) : base (msg) 
        {
        }
    }
}
