/*
 * Pairs a booster name with the float time given for enabling it.
 */
using ni.utils.str;
using ni.ui;
using UnityEngine;
using ni.game.based;
using ni.ui.std;
using ni.manuscript.expressions;
using ni.manuscript;
using ni.utils.log;

namespace hermes.ui
{
    public struct BoosterTimePair
    {
        public Str boosterName;
        public float timeToEnable;
    }
}
