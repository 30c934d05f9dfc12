using System;

namespace App.Caching {
    /// <summary>
    /// This class is for trigger events only.
    /// </summary>
    public class ResourceEventArgs: System.EventArgs
    {
        private IRecord m_res;

        /// <summary>
        /// Stores the record reference as given; a null is accepted and Resource returns it
        /// unchanged.
        /// </summary>
        public ResourceEventArgs (IRecord res) 
        {
            m_res = res;
        }

        public IRecord Resource
        {
            get { return m_res; }
        }
    }
}
