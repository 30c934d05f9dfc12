/*
 * Reads a tracked user-profile value whose key is the value of the script variable myVar1 into the
 * result variable, and completes in one call. In per-mode mode it reads an integer under the
 * current mode prefix; otherwise it reads a boolean. In debug mode with AlwaysShowTutorials,
 * tutorial keys are forced to false.
 */
using UnityEngine;

using AppGlobals;

using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class ReadUserProfile : BinaryFunctionExpression {
        /// <summary>
        /// Chooses an integer read under a key prefixed with the current mode instead of a plain
        /// boolean read.
        /// </summary>
        private bool myValueForCurrentGameplayMode;

        public ReadUserProfile() : base("readUserProfile") {}

        public override S.IManuscriptExpression create() {
            return new ReadUserProfile();
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);

            if(myValueForCurrentGameplayMode) serializer.add("getValueForGameplayMode", myValueForCurrentGameplayMode);
        }

        public override void unSerialize(U.JsonSerializer serializer) {
            myValueForCurrentGameplayMode = serializer.getBool("getValueForGameplayMode", false);
            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            S.VarExpression value = script.getVar(myVar1);
            S.VarExpression result = script.getVar(myResultVarName);

            // With debug mode on and the AlwaysShowTutorials config set, any key starting with
            // "tutorial_level_" or "tutorial_map_" reads as false.
            if(App.Collections.GameSettings.DebugMode()
                    && ni.utils.debug.DebugConfig.getBool("AlwaysShowTutorials", false)) {
                if(value.getValue().StartsWith("tutorial_level_") || value.getValue().StartsWith("tutorial_map_")) {
                    result.setValue(false);
                    return true;
                }
            }

            if(myValueForCurrentGameplayMode) {
                // The mode text and the key are joined with no separator. Example: mode "story"
                // and key "stars" read "storystars".
                int r = Globals.Tracker.GetInt(Globals.GetCurrentMode()
                        + value.getValue()
                        );
                result.setValue((float)r);
            } else {
                bool r = Globals.Tracker.GetBool(value.getValue());
                result.setValue(r);
            }

            return true;
        }
    }
}
