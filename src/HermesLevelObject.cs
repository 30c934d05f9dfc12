using ni.game.based;
using ni.logging;
using ni.utils;
using ni.console;
using ni.json;
using ni.manuscript;
using ni.manuscript.symtab;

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
