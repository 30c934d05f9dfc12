/*
 * Packages a data table, a query name and an argument array for trigger events, exposing them
 * read-only as Links, Name and Values. The array is kept by reference, so a caller that changes it
 * afterwards also changes what Values returns.
 */
using System;

namespace App.Caching {
    /// <summary>
    /// This class is for trigger events only.
    /// </summary>
    public class LinkValueEventArgs : System.EventArgs
    {
        private IDataTable m_sess;
        private string m_querName;
        private string[] m_args;

        public LinkValueEventArgs (IDataTable sess,
                        string queryName,
                        string[] args)
        {
            m_sess = sess;
            m_querName = queryName;
            m_args = args;
        }

        public IDataTable Links
        {
            get { return m_sess; }
        }

        public string Name
        {
            get { return m_querName; }
        }

        public string[] Values
        {
            get { return m_args; }
        }
    }
}
