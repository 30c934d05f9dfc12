/*
 * Base for windows with an optional back button and logo: a click on a child named BackButton,
 * plain or mesh button, whose action is CLOSE_WINDOW destroys the window. The logo and back button
 * are placed on creation and again on each screen size change.
 */
using ni.camera;
using ni.game.based;
using ni.game.based.ui;
using ni.serialization;
using ni.utils;
using App.Math;
using Events;
using UnityEngine;

namespace ni.ui
{
public class UIWindowBase : UIWindowBaseObject
{
    private MeshAnimatorObject myLogo;
    private NIButton myBackButton;
    protected NIButtonMesh myBackButtonMesh;
    
    public UIWindowBase()
    {
    }

    protected override void onCreated()
    {
        base.onCreated();

        myBackButton = getChildByName<NIButton>("BackButton");
        myLogo = getChildByName<MeshAnimatorObject>("Logo");
        if (myBackButton != null)
        {
            myBackButton.addListener(delegate(NIButtonBase btn)
            {
                if (btn.BUTTON_ACTION == "CLOSE_WINDOW")
                    destroy();
            });
        }
        myBackButtonMesh = getChildByName<NIButtonMesh>("BackButton");
        if (myBackButtonMesh != null)
        {
            myBackButtonMesh.addListener(delegate(NIButtonBaseMesh btn)
            {
                if (btn.BUTTON_ACTION == "CLOSE_WINDOW")
                    destroy();
            });
        }

        setLogoPosition();
        setBackButtonPosition();
    }

    public MeshAnimatorObject getLogo()
    {
        return myLogo;
    }

    protected virtual void setBackButtonPosition()
    {
        if (myBackButton != null)
        {
            // Puts the button's left edge on the 16:9 area's left edge: a minimum x of -8 and a
            // width of 2 give a centre of -7.
            TransformUtils.SetPositionX(myBackButton.transform, CameraUtils.getMinX16x9() + myBackButton.getSize().x / 2);
        }      
    }

    protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
    {
        // The base runs without onCreated, which then runs once here after deserialization.
        base._unSerializeImpl(serializer, false);

        if(callOnCreate)
            onCreated();
    }

    protected override void onChangeScreenSize(AssetLoadedEvent evt)
    {
        base.onChangeScreenSize(evt);
        setLogoPosition();
        setBackButtonPosition();
    }

    /// <summary>
    /// Empty by default; subclasses place the logo here.
    /// </summary>
    protected virtual void setLogoPosition()
    {
      
    }
}
}
