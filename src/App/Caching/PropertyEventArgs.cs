/*
 * Pairs a resource with an integer index for trigger events and defines two negative constants,
 * Forward and Reverse, that callers can pass as that index. The constructor stores both values
 * unchanged.
 */
using System;

namespace App.Caching {
    /// <summary>
    /// This class is for trigger events only.
    /// </summary>
    public class PropertyEventArgs : System.EventArgs
    {
        public const int Forward = -1;
        public const int Reverse = -2;

        private IRecord m_res;
        private int m_pty;	

        public PropertyEventArgs (IRecord resource, int pty) 
        {
            m_res = resource;
            m_pty = pty;
        }

        public IRecord Resource
        {
            get { return m_res; }
        }

        public int Index
        {
            get { return m_pty; }
        }
    }
}
