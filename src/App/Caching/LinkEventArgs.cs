/*
 * Carries a resource and two property IDs for trigger events: PropertyId returns the propId
 * constructor argument and Position returns oldPropId. All three values are stored unchanged and
 * exposed read-only.
 */
using System;

namespace App.Caching {
    /// <summary>
    /// This class is for trigger events only.
    /// </summary>
    public class LinkEventArgs: System.EventArgs
    {
        private IRecord m_res;
        private int m_ptyId;
        private int m_oldPtyId;

        public LinkEventArgs (IRecord resource, int propId, int oldPropId) 
        {
            m_res = resource;
            m_ptyId = propId;
            m_oldPtyId= oldPropId;
        }

        public IRecord Resource
        {
            get { return m_res; }
        }

        public int PropertyId
        {
            get { return m_ptyId; }
        }

        public int Position
        {
            get { return m_oldPtyId; }
        }
    }
}
