/*
 * Information window with head and info text, an OK button, and a border created through the
 * global window manager and loaded as border1. Pressing OK runs the single closed delegate, if one
 * is set, and then destroys the window.
 */
using ni.game.based;
using ni.game.based.ui;
using App.Collections;
using AppGlobals;
using UnityEngine;

namespace ni.ui {
    public class UIWindowInfo : UIWindowBaseObject {
        private VoidCallback myClosedDelegate;
        private UIBorderBase myBorder;


        public UIWindowInfo() {
        }

        protected override void onCreated() {
            base.onCreated();

            NIButton okButton = getChildByName<NIButton>("OK_button");
            if (okButton != null) {
                okButton.addListener(delegate(NIButtonBase btn)
                {
                    if (myClosedDelegate != null) {
                        myClosedDelegate();
                    }
                    destroy();
                });
            }

            myBorder = Globals.Windows.createAsControl<UIBorder>("changePlayerWindowBorder"); 
            addChild(myBorder);
            myBorder.loadBorder("border1");
        }

        public void setHeadText(string text) {
            setText("headText", text);
        }

        public void setInfoText(string text) {
            setText("infoText", text);
        }

        public void setClosedDelegate(VoidCallback closedDelegate) {
            // Replaces any earlier delegate rather than adding to it, unlike the hide delegates of
            // the base class.
            myClosedDelegate = closedDelegate;
        }
    }
}
