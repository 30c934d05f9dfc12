/*
 * Level object that, when prepared for the editor, ignores the requested size and calls
 * prepareStructure with null.
 */
using ni.game.based;
using ni.utils;
using ni.manuscript;

namespace hermes
{
    public class HermesLevelObject : LevelObject
	{
        

        public HermesLevelObject() : base()
        {

        }

        public override void prepareForEditor(int xSize, int ySize)
        {
            prepareStructure(null);
        }

        
    }
}
