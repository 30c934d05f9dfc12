/*
 * Declares a factory contract that creates and destroys BaseObject instances and reports their
 * Type and whether loading from file is needed. Also declares a level object that saves and loads
 * by path, takes x and y sizes to prepare for the editor, and exposes background, grid and
 * foreground layers.
 */
using System;
using ni.utils.str;

namespace ni.game.based
{
    //=========================================
    //				IBaseObjectFabric
    //=========================================
    public interface IBaseObjectFabric
    {
        bool needLoadFromFile();
        BaseObject createInstance();
        Type getType();
        void destroyInstance(BaseObject bo);
    }

    //=========================================
    //				ILevelObject
    //=========================================
    public interface ILevelObject
    {
        void save(string path);
        void load(string path);
        void loadFromFile(Str path);
        void loadFromDirectFile(Str path);
        void prepareForEditor(int xSize, int ySize);
        DisplayObject getBackgroundLayer();
        DisplayObject getGridLayer();
        DisplayObject getForegroundLayer();
    }
}
