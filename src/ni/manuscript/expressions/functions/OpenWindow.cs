/*
 * Opens the window named by the value of myVar1 at the default position, with a window type chosen
 * from the value of myVar2. It completes in one call.
 */
using UnityEngine;

using AppGlobals;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class OpenWindow : BinaryFunctionExpression {
        public OpenWindow() : base("openWindow") {}

        public override S.IManuscriptExpression create() {
            return new OpenWindow();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression v1 = script.getVar(myVar1);
            S.VarExpression v2 = script.getVar(myVar2);
            // Any value other than the four names below, including null, leaves the type as Popup.
            // String switch matching is case-sensitive.
            ni.ui.WindowType type = ni.ui.WindowType.Popup;
            switch(v2.getValue()) {
                case "System": {
                    type = ni.ui.WindowType.System;
                    break;
                }
                case "Form": {
                    type = ni.ui.WindowType.Form;
                    break;
                }
                case "HUD": {
                    type = ni.ui.WindowType.HUD;
                    break;
                }
                case "Tooltip": {
                    type = ni.ui.WindowType.Tooltip;
                    break;
                }
            }

            Globals.Windows.openWindow<ni.ui.UIWindowBaseObject>(ni.utils.str.Str.create(v1.getValue()), type, default(Vector3), null);

            return true;
        }
    }
}
