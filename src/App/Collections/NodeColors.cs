namespace App.Collections
{
    internal class NodeColors
    {
        /// <summary>
        /// Black is zero, so a byte tag left at its default reads as Black.
        /// </summary>
        public const byte Black = (byte) 0;
        public const byte Red = (byte) 1;

        public NodeColors()
        {
        } // end NodeColors
    } // end class NodeColors
}
