/*
 * Pairs a resource with a property ID for trigger events and exposes the ID through Index. Both
 * values are set once by the constructor and are read-only afterwards.
 */
using System;

namespace App.Caching {

    /// <summary>
    /// This class is for trigger events only.
    /// </summary>
    public class ResourceIdEventArgs: System.EventArgs
    {
        private IRecord m_res;
        private int m_ptyId;

        public ResourceIdEventArgs (IRecord resource, int ptyId) 
        {
            m_res = resource;
            m_ptyId = ptyId;
        }

        public IRecord Resource
        {
            get { return m_res; }
        }

        public int Index
        {
            get { return m_ptyId; }
        }
    }
}
