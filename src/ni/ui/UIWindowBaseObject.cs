/*
 * Base for windows that rebuilds its children from serialized data as three depth layers
 * (background, gridground and foreground). It reads its size from properties and gives itself a
 * hover collider when that size is non-zero. Showing and hiding activate or deactivate the object
 * and add it to or remove it from the global window manager under its window type, which is Popup
 * unless changed. show and hide run these steps as ticker jobs rather than directly. Before-hide
 * delegates fire at the start of hideNow, and hide delegates fire from onHide at its end.
 */
using ni.game.based;
using ni.utils;
using UnityEngine;
using ni.game.based.ui;
using ni.utils.math;
using ni.utils.str;
using App.Collections;
using App.Math;
using AppGlobals;
using Events;

namespace ni.ui
{
public class UIWindowBaseObject : SceneBaseObject
{
    private static readonly Str str_window_size_x = Str.create("window.size.x");
    private static readonly Str str_window_size_y = Str.create("window.size.y");
    private VoidCallback myOnHideDelegate;
    private VoidCallback myOnBeforeHideDelegate;
    private Vector2 myWindowSize = Vector2.zero;
    private WindowType myWindowType = WindowType.Popup;
    private BoxCollider myCollider;

    public UIWindowBaseObject()
    {
        
    }

    public void setWindowType(WindowType windowType = WindowType.Popup)
    {
        myWindowType = windowType;
    }

    protected override void onCreated()
    {
        base.onCreated();
        registerForUpdates();
        // Subclasses handle AssetLoadedEvent as a screen size change to redo their layout.
        listenEvents<AssetLoadedEvent>(onChangeScreenSize);
    }

    protected virtual void onShow() {}

    protected virtual void onHide() 
    {
        // Subclasses that override onHide must call this base method, or the registered hide
        // delegates stop firing.
        if (myOnHideDelegate != null)
            myOnHideDelegate();
    }

    public void addOnBeforeHideDelegate(VoidCallback onBeforeHideDelegate)
    {
        myOnBeforeHideDelegate += onBeforeHideDelegate;
    }
    
    public void addOnHideDelegate(VoidCallback onHideDelegate)
    {
        myOnHideDelegate += onHideDelegate;
    }

    public void removeOnHideDelegate(VoidCallback onHideDelegate)
    {
        myOnHideDelegate -= onHideDelegate;
    }

    protected virtual void onChangeScreenSize(AssetLoadedEvent evt)
    {
    }

    public virtual void show()
    {
        // Queued on the primary ticker instead of run at once; showNow does the same work
        // immediately.
        Globals.PrimaryTicker.CreateJob(0, delegate() { showNow(); }, "show window");
    }

    public virtual void showNow()
    {
        setActive(true);
        Globals.Windows.addWindow(this, myWindowType);
        onShow();
    }

    public virtual void hideNow()
    {
        if (myOnBeforeHideDelegate != null)
            myOnBeforeHideDelegate();

        setActive(false);
        Globals.Windows.removeWindow(this);
        onHide();
    }

    public virtual void hide()
    {
        Globals.PrimaryTicker.CreateJob(0, delegate() { hideNow(); }, "hide window");
    }

    protected override void _unSerializeImpl(serialization.JsonSerializer serializer, bool callOnCreate)
    {
        // Walks children from the last one down because DestroyImmediate detaches each child at
        // once, which would shift the indices in a forward loop.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.GetChild(i);
            DestroyImmediate(child.gameObject);
        }
        
        prepareStructure();

        base._unSerializeImpl(serializer, false);

        // Replaces the depths set in prepareStructure with small gaps of 0.1.
        myBackground.transform.localPosition = new Vector3(0, 0, 0);
        myGridground.transform.localPosition = new Vector3(0, 0, -0.1f);
        myForeground.transform.localPosition = new Vector3(0, 0, -0.2f);

        float x = 0;
        // A missing property leaves that size component at 0, and with both at 0 no collider is
        // added.
        if (getPropertyValue(str_window_size_x) != null)
        {
            NIMathUtils.TryParse(getPropertyValue(str_window_size_x).ToString(), out x);
        }

        float y = 0;
        if (getPropertyValue(str_window_size_y) != null)
        {
            NIMathUtils.TryParse(getPropertyValue(str_window_size_y).ToString(), out y);
        }

        setWindowSize(new Vector2(x, y));

        if(callOnCreate)
            onCreated();
    }

    public void setWindowSize(Vector2 size)
    {
        myWindowSize = size;
        // Any non-zero component counts, so a size of (5, 0) still gets a collider that is 5 wide,
        // 0 high and 0 deep.
        if (myWindowSize != Vector2.zero)
        {
            myCollider = TransformUtils.GetOrAddComponent<BoxCollider>(this);
            myCollider.size = new Vector3(getWindowSize().x, getWindowSize().y, 0);
            
            registerHoverCollider(myCollider);
        }
    }

    protected bool getBoolProperty(Str key)
    {
        bool value = false;
        if (getPropertyValue(key) != null)
        {
            int val = 0;
            NIMathUtils.TryParse(getPropertyValue(key).ToString(), out val);
            // Values are read as integers, so "1" or "2" give true, while "0" or a missing
            // property give false.
            value = val != 0;
        }

        return value;
    }

    private void prepareStructure()
    {
        myBackground = BaseObject.createObject<DisplayObject>();
        myBackground.name = "background";
        addChild(myBackground, Vector3.zero, false);
        myGridground = BaseObject.createObject<DisplayObject>();
        myGridground.name = "gridground";
        addChild(myGridground, Vector3.zero, false);
        myForeground = BaseObject.createObject<DisplayObject>();
        myForeground.name = "foreground";
        addChild(myForeground, Vector3.zero, false);

        myBackground.transform.localPosition = new Vector3(0, 0, 0);
        myGridground.transform.localPosition = new Vector3(0, 0, -1 * 10);
        myForeground.transform.localPosition = new Vector3(0, 0, -1 * 20);
    }

    public void correctZOrderForLayers(float mul)
    {
        myBackground.transform.localPosition = new Vector3(0, 0, 0);
        // With mul 0.5 the gridground sits at z -5 and the foreground at -10, while the background
        // stays at 0.
        myGridground.transform.localPosition = new Vector3(0, 0, -1 * 10 * mul);
        myForeground.transform.localPosition = new Vector3(0, 0, -1 * 20 * mul);
    }

    public virtual void moveTo(Vector3 pos)
    {
        // Only x and y move; the current z, and with it the depth order, is kept.
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }
    
    public override void prepareForEditor(int xSize, int ySize)
    {
        // Editor setup builds only the empty layer structure; the size arguments are not used.
        prepareStructure();
    }

    public Vector2 getWindowSize()
    {
        return myWindowSize;
    }
}
}
