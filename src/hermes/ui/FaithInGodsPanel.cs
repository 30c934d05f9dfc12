/*
 * HUD panel that shows the faith-in-gods counter and pulses its icon whenever the value changes.
 * initListeners should follow onCreated. On level load it resets the text to 0 and subscribes
 * faithInGodsListenerHolder to the main logic variable, and on unload it removes that
 * subscription. Each change clamps the value, updates the text, and replays a scale tween that is
 * created once and then reused. setPosition anchors the panel near the top-right of the 21:9
 * camera bounds.
 */
using AppGlobals;
using EditorFactories;
using ni;
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace hermes.ui
{
    public class FaithInGodsPanel : UIWindowBase
    {
        private TextObjectTMP myFaithInGodsCount;
        private MeshAnimatorObject myFaithInGodsIcon;
        private IDisposableHandle myIconTween;

        public FaithInGodsPanel() { }

        protected override void onCreated()
        {
            base.onCreated();
            myFaithInGodsCount = this.getChildByName<TextObjectTMP>("FaithInGodsCount");
            myFaithInGodsIcon = this.getChildByName<MeshAnimatorObject>("FaithInGodsIcon");
        }
        
        public void initListeners()
        {
            // Captured by both lambdas: the load handler stores the listener id here and the
            // unload handler uses it to unsubscribe the same listener.
            ulong faithInGodsListenerId = 0;
            
            listenEvents<LevelLoadedEvent>((evt) =>
            {
                myFaithInGodsCount.setTextAsIs(StringUtils.formatAsInt(0));
                faithInGodsListenerId = Globals.MainLogic
                    .getVariable(HermesStrings.str_faithInGods)
                    .addValueListener(faithInGodsListenerHolder);
            }, false);

            listenEvents<LevelUnLoadedEvent>((evt) =>
            {
                Globals.MainLogic.getVariable(HermesStrings.str_faithInGods)
                    .removeValueListener(faithInGodsListenerId);
            }, false);
        }
        
        public void setFaithInGodsValue(string value)
        {
            // Guards calls made before onCreated has found the text child.
            if (myFaithInGodsCount != null)
            {
                myFaithInGodsCount.setTextAsIs(value);
            }
        }

        public void faithInGodsListenerHolder(CalcVarBase calcVar, System.IComparable oldValue, System.IComparable newValue)
        {
            // The displayed value is kept within 0..999; 1500 shows 999 and -3 shows 0.
            int value = Mathf.Clamp(TypeConvert.asInt(newValue), 0, 999);
            setFaithInGodsValue(StringUtils.formatInt(value));

            if (myFaithInGodsIcon != null)
            {
                // The tween is built and registered on the entity only on the first change; later
                // changes just replay it and hand it to the TweenManager again.
                if (myIconTween == null)
                {
                    myIconTween = TweenFactory.CreateTransformScaleTween(myFaithInGodsIcon.transform, false);
                    EntityUtils.addTweenToTweenComponent(getEntity(), Str.create("IconTween"), myIconTween, false);
                }

                myIconTween.Play(true);
                TweenManager.AddTween(myIconTween);
            }
        }

        public void setPosition()
        {
            var currentPos = transform.localPosition;
            // Offsets of 1.3 and 1.02 from the camera's max X and Y, each truncated to two digits,
            // keep the panel inside the top-right corner; z is left unchanged.
            var localPos = new Vector3(
                    NIMathUtils.truncate2digits(CameraUtils.getMaxX21x9() - 1.3f),
                    NIMathUtils.truncate2digits(CameraUtils.getMaxY() - 1.02f),
                    currentPos.z
                );

            transform.localPosition = localPos;
            TransformDataComponent.SetPosition(localPos);
        }
    }
}
