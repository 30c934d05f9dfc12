/*
 * Holds the two resources at the ends of a link and the link's property ID for trigger events.
 * Source returns the first constructor argument and Target the second, and none of the values can
 * change after construction.
 */
using System;

namespace App.Caching {
    /// <summary>
    /// This class is for trigger events only.
    /// </summary>
    public class LinkPairEventArgs : System.EventArgs
    {
        private IRecord m_link_res;
        private IRecord m_linked_res;
        private int m_ptyId;

        public LinkPairEventArgs (IRecord res, IRecord linkedRes, int ptyId)
        {
            m_link_res = res;
            m_linked_res = linkedRes;
            m_ptyId= ptyId;
        }

        public IRecord Source
        {
            get { return m_link_res; }
        }

        public IRecord Target
        {
            get { return m_linked_res; }
        }

        public int PropertyId
        {
            get { return m_ptyId; }
        }
    }
}
