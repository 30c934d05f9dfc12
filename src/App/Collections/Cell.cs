using System;

namespace App.Collections
{
    /** A linked node carrying a payload and a tag byte. */
    public class Cell
    {
        internal Cell left;
        internal Cell right;
        internal Cell parent;
        internal byte tag;
        internal Object payload;
        
        /** Creates a node linked to itself. */
        protected Cell()
        {
            // A lone node points at itself, so its links are never null and it can serve as its
            // own boundary marker.
            parent = this;
            left = this;
            right = this;
        } // end constructor
        
        /** Creates a node holding the payload, linked to the supplied node. */
        internal Cell(System.Object value, Cell link)
        {
            payload = value;
            // All three links share the supplied node, so a fresh node starts with its parent and
            // both children on it.
            parent = link;
            left = link;
            right = link;
        } // end constructor
        
        /** Value accessor*/
        public virtual System.Object Value
        {
            get { return payload; }
            set { payload = value; }
        }
        
        /** Creates a node linked to itself. */
        internal static Cell Create()
        {
            Cell cell = new Cell();
            return cell;
        } // end Create
        
        public void Validate()
        {
            if (payload != null)
            {
            }
        } // end Validate
        
        /** Used to print the node */
        public string Describe()
        {
            if (payload == null)
                return System.String.Empty;
            
            // Prints the payload, then the tag, so payload 5 with tag 1 gives "5 1".
            return payload.ToString() + " " + tag.ToString();
        } // end Describe
    } // end class Cell
}
