using ni.utils.str;
using ni.ui;
using UnityEngine;
using ni.utils.Visual.Tween;
using ni.game.based;
using ni.game.scripts;
using ni.ui.std;
using ni.utils.Visual;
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
